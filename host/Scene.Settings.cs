// Settings on the start screen (sound, language, support e-mail, quitting), the rating prompt and their popups.
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// The languages the language popup offers, by unique id, each under its own name.
		private static readonly (string id, string name)[] LanguageNames = { ("us", "English"), ("fr", "Français") };

		public const string SupportAddress = "support@wordfill.example";

		private void BuildSettingsSystems(GameObject root)
		{
			GameObject support = Obj("CustomerServiceEmailManager", root);
			support.Add<CustomerServiceEmailManager>(("m_customerServiceEmail", SupportAddress),
				("m_subjectText", "support_email_subject"), ("m_bodyText", "support_email_body"));
			// What a played level asks after it is complete: the rating prompt, whose second button writes to support.
			Obj("RateGame", root).Add<RateGame>(("m_rateGamePopup", MessagePopupPrefab("RateGamePopup", "ENJOYING THE PUZZLES?", popup =>
			{
				tk2dUIItem mail = Button(popup, "SupportButton", 300f, 120f);
				Text(mail.gameObject, "Label", "SUPPORT");
				OnClick(mail, support, "CreateSupportEmailFromRateGamePopup");
			})), ("m_firstShowAfterLevel", 5), ("m_showAfterNumberOfLevels", 10));
		}

		// The sound toggle, the language and support buttons, and the back button that asks before quitting.
		private void BuildStartScreenSettings(GameObject screen)
		{
			tk2dUIItem sound = Button(screen, "SoundButton", 160f, 160f);
			GameObject unmuted = Obj("SoundOn", sound.gameObject);
			Text(unmuted, "Label", "SOUND ON");
			GameObject muted = Obj("SoundOff", sound.gameObject);
			Text(muted, "Label", "SOUND OFF");
			sound.gameObject.Add<MuteSoundEffectsButton>(("m_uiItem", sound), ("m_unmutedHierarchy", unmuted), ("m_mutedHierarchy", muted));
			sound.gameObject.Add<tk2dUIToggleButton>(("uiItem", sound));
			sound.gameObject.Add<WingroveAudio.tk2dAudioToggleEvents>(("m_fireEventOnToggleOn", true), ("m_toggleOnEvent", "ButtonToggle"),
				("m_fireEventOnToggleOff", true), ("m_toggleOffEvent", "ButtonToggle"));

			tk2dUIItem language = Button(screen, "LanguageButton", 160f, 160f);
			Text(language.gameObject, "Label", "LANGUAGE");
			OnClick(language, LanguagePopupPrefab(), "DisplayPopup");

			tk2dUIItem support = Button(screen, "SupportButton", 160f, 160f);
			Text(support.gameObject, "Label", "SUPPORT");
			support.gameObject.Add<CustomerServiceEmailButton>(("m_button", support));

			tk2dUIItem quit = Button(screen, "QuitButton", 120f, 120f);
			quit.gameObject.Add<AndroidBackButtonShortcut>();
			quit.gameObject.Add<StartScreenBackButton>(("m_quitPopupTitle", "quit_title"), ("m_quitPopupBody", "quit_body"),
				("m_quitPopupQuitButton", "quit_yes"), ("m_quitPopupCancelButton", "quit_no"), ("m_quitGamePopup", QuitPopupPrefab()), ("m_uiItem", quit));
		}

		// One button per language, marked while its language is the selected one, and a close button.
		private static GameObject LanguagePopupPrefab()
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj("LanguagePopup");
				Sprite(root, "Background", 900f, 1000f);
				Text(root, "Title", "LANGUAGE");
				for (int i = 0; i < LanguageNames.Length; i++)
				{
					tk2dUIItem button = Button(root, "Language", 600f, 160f);
					button.transform.localPosition = new Vector3(0f, 200f - 200f * i, 0f);
					Text(button.gameObject, "Label", LanguageNames[i].name);
					GameObject selected = Obj("Selected", button.gameObject);
					Text(selected, "Mark", "SELECTED");
					GameObject unselected = Obj("NotSelected", button.gameObject);
					Sprite(unselected, "Plate", 600f, 160f);
					button.gameObject.Add<LanguageSelectionButton>(("m_languageToken", LanguageNames[i].id), ("m_uiItem", button),
						("m_backgroundEnabled", selected), ("m_backgroundDisabled", unselected));
				}
				tk2dUIItem close = Button(root, "CloseButton", 120f, 120f);
				Text(close.gameObject, "Label", "X");
				root.Add<UIPopUp>();
				OnClick(close, root, "DismissPopup");
				return root;
			});
		}

		// Title, question and the two answers, filled in by the popup from the keys it is shown with.
		private static GameObject QuitPopupPrefab()
		{
			return PopupPrefab(() =>
			{
				GameObject root = Obj("QuitPopup");
				Sprite(root, "Background", 900f, 700f);
				tk2dTextMesh title = Text(root, "Title");
				tk2dTextMesh body = Text(root, "Body");
				tk2dUIItem positive = Button(root, "PositiveButton", 350f, 150f);
				tk2dUIItem negative = Button(root, "NegativeButton", 350f, 150f);
				negative.gameObject.Add<AndroidBackButtonShortcut>();
				root.Add<GenericTwoOptionPopup>(("m_title", title), ("m_body", body), ("m_positive", Text(positive.gameObject, "Label")),
					("m_negative", Text(negative.gameObject, "Label")), ("m_positiveButton", positive), ("m_negativeButton", negative));
				return root;
			});
		}
	}
}
