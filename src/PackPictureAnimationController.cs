/*
 * Drives the strip of pack pictures on the level-complete screen through a single legacy Animation
 * component. Each coroutine chooses a clip variant from the completed board's position in its
 * group (index 0, the last index, or in between), plays it, and polls isPlaying until playback
 * stops. PreloadImages runs first: it releases the previous textures, loads the window of board
 * images around the completed board and positions the strip. The sequence controller then plays
 * the fade-in, stamp, move and scale-up coroutines in that order.
 */
using UnityEngine;
using System.Collections;

public class PackPictureAnimationController : MonoBehaviour {
	[ SerializeField ] private Animation m_animation;
	[ SerializeField ] private AnimationClip m_fadeInLevelCompleteScreenFirstLevelInPackClip;
	[ SerializeField ] private AnimationClip m_fadeInLevelCompleteScreenMiddleLevelInPackClip;
	[ SerializeField ] private AnimationClip m_fadeInLevelCompleteScreenLastLevelInPackClip;
	[ SerializeField ] private AnimationClip m_scaleAndStampFirstLevelInPackClip;
	[ SerializeField ] private AnimationClip m_scaleAndStampMiddleLevelInPackClip;
	[ SerializeField ] private AnimationClip m_scaleAndStampLastLevelInPackClip;
	[ SerializeField ] private AnimationClip m_completeFirstLevelInPackClip;
	[ SerializeField ] private AnimationClip m_completeMiddleLevelInPackClip;
	[ SerializeField ] private AnimationClip m_completeLastLevelInPackClip;
	[ SerializeField ] private AnimationClip m_scaleUpMiddleImageClip;
	[ SerializeField ] private AnimationClip m_scaleUpLastImageClip;
	[SerializeField] private AnimationClip m_genericFadeOutAll;
	[SerializeField] private AnimationClip m_packCompleteFadeOut;
	[ SerializeField ] private Transform m_moveTransform;
	[ SerializeField ] private Transform m_scaleTransform;
	[ SerializeField ] private GameObject m_tickHierarchy;
	[ SerializeField ] private GameObject m_textHierarchy;
	[ SerializeField ] private GameObject m_packCompleteHierarchy;
	[ SerializeField ] private FixedLayout m_pictureFixedLayout;
	[ SerializeField ] private MeshRenderer[] m_packPictures; 

	/*! Animated the pack image and sides */
	public IEnumerator FadeInLevelCompleteScreen ( BoardGroup bg, BoardTemplate bt ) {

		m_tickHierarchy.SetActive( false );
		m_textHierarchy.SetActive( false );

		// In a one-board group, index 0 is also the last index, and the first-level clip wins
		// because it is tested first.
		int currentIndex = bg.IndexOf( GameState.Instance.GetGameDataLanguageCode(), bt );
		int lastBoardIndex = bg.GetNumBoards( GameState.Instance.GetGameDataLanguageCode() ) - 1;

		// Every picture starts fully transparent so the fade-in clip can reveal it; each renderer
		// must carry an AnimateDetailAlpha component.
		for ( int i = 0; i < m_packPictures.Length; ++i ) {
			AnimateDetailAlpha animateAlpha = m_packPictures[ i ].GetComponent< AnimateDetailAlpha >();
			animateAlpha.SetAlpha( 0f );
		}

		if ( currentIndex == 0 ) { 
			m_animation.Play( m_fadeInLevelCompleteScreenFirstLevelInPackClip.name );
		} else if ( currentIndex == lastBoardIndex ) {
			m_animation.Play( m_fadeInLevelCompleteScreenLastLevelInPackClip.name );
		} else {
			m_animation.Play( m_fadeInLevelCompleteScreenMiddleLevelInPackClip.name );
		}

		// Waits while any clip is playing, so a clip still running from an earlier call also holds
		// this coroutine.
		while ( m_animation.isPlaying ) {
			yield return null;
		}
	}

	/*! Animates the image to its full size and stamps the seal over it */
	public IEnumerator ScaleAndStampAnimationCoroutine ( BoardGroup bg, BoardTemplate bt ) {

		m_tickHierarchy.SetActive( true );
		m_textHierarchy.SetActive( true );

		int currentIndex = bg.IndexOf( GameState.Instance.GetGameDataLanguageCode(), bt );
		int lastBoardIndex = bg.GetNumBoards( GameState.Instance.GetGameDataLanguageCode() ) - 1;

		if ( currentIndex == 0 ) {
			m_animation.Play( m_scaleAndStampFirstLevelInPackClip.name );
		} else if ( currentIndex == lastBoardIndex ) {
			m_animation.Play( m_scaleAndStampLastLevelInPackClip.name );
		} else {
			m_animation.Play( m_scaleAndStampMiddleLevelInPackClip.name );
		}

		while ( m_animation.isPlaying ) {
			yield return null;
		}
	}

	public IEnumerator MoveAnimationCoroutine ( BoardGroup bg, BoardTemplate bt ) {

		int currentIndex = bg.IndexOf( GameState.Instance.GetGameDataLanguageCode(), bt );
		int lastBoardIndex = bg.GetNumBoards( GameState.Instance.GetGameDataLanguageCode() ) - 1;

		if ( currentIndex == 0 ) {
			m_animation.Play( m_completeFirstLevelInPackClip.name );
		} else if ( currentIndex == lastBoardIndex ) {
			// The pack-complete hierarchy is shown only for the last board, and before its clip
			// starts.
			m_packCompleteHierarchy.SetActive( true );
			m_animation.Play( m_completeLastLevelInPackClip.name );
		} else {
			m_animation.Play( m_completeMiddleLevelInPackClip.name );
		}

		while ( m_animation.isPlaying ) {
			yield return null;
		}
	}

	/*! Scales uop the limited number of images out of the normal set needed to how the
	 *  next level in the pack without showing the level complete seal */
	public IEnumerator ScaleUpImages ( BoardGroup bg, BoardTemplate bt ) {

		int currentIndex = bg.IndexOf( GameState.Instance.GetGameDataLanguageCode(), bt );
		int lastBoardIndex = bg.GetNumBoards( GameState.Instance.GetGameDataLanguageCode() ) - 1;

		// The first board plays the middle-image clip and a middle board plays the last-image
		// clip. The last board plays nothing, so the wait below ends at once unless another clip
		// is still running.
		if ( currentIndex == 0 ) {
			m_animation.Play( m_scaleUpMiddleImageClip.name );
		} else if ( currentIndex != lastBoardIndex ) {
			m_animation.Play( m_scaleUpLastImageClip.name );
		}

		while ( m_animation.isPlaying ) {
			yield return null;
		}
	}

	public IEnumerator GenericFadeOutAll () {
		m_animation.Play( m_genericFadeOutAll.name );
		while ( m_animation.isPlaying ) {
			yield return null;
		}
	}

	public IEnumerator PackCompleteFadeOutCoroutine () {
		m_animation.Play( m_packCompleteFadeOut.name );
		while ( m_animation.isPlaying ) {
			yield return null;
		}
	}

	/*! Preloads the set of images being shown in the level complete pack animation
	 *  and disables heirarchy according to the requirements of that level within
	 *  the pack.*/
	public IEnumerator PreloadImages ( BoardGroup bg, BoardTemplate bt ) {

		// The previous call's textures are released before new ones load, so only the current
		// window stays tracked.
		UnloadImages();

		int currentIndex = bg.IndexOf( GameState.Instance.GetGameDataLanguageCode(), bt );
		int lastBoardIndex = bg.GetNumBoards( GameState.Instance.GetGameDataLanguageCode() ) - 1;

		m_packCompleteHierarchy.SetActive( false );
		m_scaleTransform.localScale = Vector3.one;

		// The strip is offset by the layout bounds: right for the first board, left for the last
		// board, and centred otherwise.
		if ( currentIndex == 0 ) {
			m_moveTransform.localPosition = new Vector3( m_pictureFixedLayout.GetBounds().x, 0f, 0f );
		} else if ( currentIndex == lastBoardIndex ) {
			m_moveTransform.localPosition = new Vector3( -m_pictureFixedLayout.GetBounds().x, 0f, 0f );
		} else {
			m_moveTransform.localPosition = Vector3.zero;
		}

		for ( int i = 0; i < m_packPictures.Length; ++i ) {
			BoardTemplate thisTemplate;

			// Example with three pictures and five boards (last index 4): completing board 0 loads
			// templates 0 to 2, board 2 loads 1 to 3, and board 4 loads 2 to 4.
			if ( currentIndex == 0 ) {
				thisTemplate = bg.GetBoardTemplates( GameState.Instance.GetGameDataLanguageCode() )[ i ];
			} else if ( currentIndex == lastBoardIndex ) {
				thisTemplate = bg.GetBoardTemplates( GameState.Instance.GetGameDataLanguageCode() )[ ( lastBoardIndex - 2 ) + i ];
			} else {
				thisTemplate = bg.GetBoardTemplates( GameState.Instance.GetGameDataLanguageCode() )[ currentIndex + i - 1 ];
			}
			ResourcesTextureCache.LoadedTextureAsset lta = ZalviZo.Singleton<ResourcesTextureCache>.Instance.LoadTexture( thisTemplate.m_imageReference, true );
			// Each loaded asset is recorded so that UnloadImages can release it later.
			m_loadedTextureAssets.Add( lta );

			RendererUtils.SafeSwitchTexture( m_packPictures[i], lta.m_texture );
		}

		// Fetches may still be running asynchronously, so the coroutine finishes only when every
		// recorded asset reports its fetch done.
		foreach ( var textureAsset in m_loadedTextureAssets ) {
			while ( textureAsset.m_asyncFetchInProgress ) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// Holds the assets loaded by the latest PreloadImages call; UnloadImages empties it.
	/// </summary>
	private System.Collections.Generic.List< ResourcesTextureCache.LoadedTextureAsset > m_loadedTextureAssets = new System.Collections.Generic.List< ResourcesTextureCache.LoadedTextureAsset >();

	public void UnloadImages () {
		foreach ( ResourcesTextureCache.LoadedTextureAsset loadedTextureAsset in m_loadedTextureAssets ) {
			ZalviZo.Singleton<ResourcesTextureCache>.Instance.UnloadTexture( loadedTextureAsset );
		}
		m_loadedTextureAssets.Clear();
	}
}
