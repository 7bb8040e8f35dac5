/*
 * Drives a group of legacy Animation components through show, idle and hide clips, one clip per
 * component at matching indices. Show or Hide records the target clips, delay, audio event and
 * collider state, then SetBoolWithDelay starts one PlayWithDelay coroutine per component; each
 * waits its delay, posts the audio event, plays its clip and queues its idle clip after a show.
 * The last index also starts a watcher that runs the callback once the clips finish and, after a
 * hide, deactivates the object. Child colliders switch on with show and off with hide.
 */
namespace ZalviZo
{
    using System.Collections;
    using UnityEngine;
    using WingroveAudio;

    public class AnimationActivatorMulti : CustomActivator
    {
        [SerializeField]
        private bool m_activateOnEnable;

        /// <summary>
        /// Per-index wait before each clip starts, used when Show receives no delay.
        /// </summary>
        [SerializeField]
        private float[] m_defaultDelay;

        [SerializeField]
        private float m_crossfadeTime;

        /// <summary>
        /// When enabled, each clip plays at a random speed between Min and Max, by default 0.9 to
        /// 1.1.
        /// </summary>
        [SerializeField]
        private MinMax m_randomAnimSpeed;

        [SerializeField]
        private Animation[] m_animation;

        [SerializeField]
        private AnimationClip[] m_animClipShow;

        [SerializeField]
        private AnimationClip[] m_animClipIdle;

        [SerializeField]
        private AnimationClip[] m_animClipHide;

        /// <summary>
        /// Points at the show or hide array; the coroutines read it by index, so every clip array
        /// needs an entry per Animation.
        /// </summary>
        private AnimationClip[] m_currentAnimationClip;

        [SerializeField]
        private string m_activateAudioEvent;

        [SerializeField]
        private string m_hideAudioEvent;

        private string m_audioEventValue = string.Empty;

        private Collider[] m_colliders;

        /// <summary>
        /// Negative means use m_defaultDelay per index; Show stores -1 when given no delay.
        /// </summary>
        private float m_delay;

        private bool m_showing;

        private bool m_enableColliders;

        private void OnEnable()
        {
            // Colliders, including ones on inactive children, are gathered on each enable.
            this.GetColliders();

            if (this.m_activateOnEnable)
            {
                this.Show(null, null);
            }
        }

        public override void Show(float? delay, ActivatorCallback callback)
        {
            if (this.m_animClipShow != null)
            {
                // A hidden object is activated first, since its animations only run while it is active.
                this.gameObject.SetActive(true);

                // The object stays inactive if a parent is inactive; then nothing plays and the
                // callback is not called.
                if (this.gameObject.activeInHierarchy)
                {
                    // Stopping coroutines cancels any pending show or hide, whose callback then
                    // never runs.
                    this.StopAllCoroutines();

                    if (delay != null)
                    {
                        this.m_delay = delay.Value;
                    }
                    else
                    {
                        this.m_delay = -1.0f;
                    }
                    
                    for (int i = 0; i < this.m_animation.Length; i++)
                    {
                        this.m_currentAnimationClip = this.m_animClipShow;
                    }

                    this.m_showing = true;
                    this.m_enableColliders = true;
                    this.m_audioEventValue = this.m_activateAudioEvent;
                    
                    if (this.gameObject.activeInHierarchy)
                    {
                        this.StartCoroutine(this.SetBoolWithDelay(callback));
                    }
                }
            }
            else
            {
                // With no show clips, the callback runs before the object is activated.
                if (callback != null)
                {
                    callback();
                }

                this.gameObject.SetActive(true);
            }
        }

        public override void Hide(ActivatorCallback callback)
        {
            // Don't trigger Hide if we're already Hiding.
            if (this.m_animClipHide != null)
            {
                // Only the first Animation is checked for its hide clip.
                if (!this.m_animation[0].IsPlaying(this.m_animClipHide[0].name) && this.gameObject.activeInHierarchy)
                {
                    this.StopAllCoroutines();

                    for (int i = 0; i < this.m_animation.Length; i++)
                    {
                        this.m_currentAnimationClip = this.m_animClipHide;
                    }

                    // Hides always start without a delay.
                    this.m_delay = 0.0f;
                    this.m_showing = false;
                    this.m_enableColliders = false;
                    this.m_audioEventValue = this.m_hideAudioEvent;

                    this.StartCoroutine(this.SetBoolWithDelay(callback));
                }
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }

                this.gameObject.SetActive(false);
            }
        }

        public override bool IsActive()
        {
            // m_active is set as each clip starts, not when it finishes, and cleared by the base
            // OnDisable.
            return this.m_active;
        }

        private IEnumerator SetBoolWithDelay(ActivatorCallback callback = null)
        {
            for (int i = 0; i < this.m_animation.Length; i++)
            {
                // Show clips are started at speed 0 so each object holds its first frame while
                // waiting out its delay.
                if (this.m_currentAnimationClip[i] == this.m_animClipShow[i])
                {
                    this.m_animation[i].clip = this.m_animClipShow[i];
                    this.m_animation[i].Rewind();
                    this.m_animation[i].Play();
                    this.m_animation[i][this.m_animClipShow[i].name].speed = 0;
                }

                this.StartCoroutine(this.PlayWithDelay(i, callback));
            }

            yield return null;
        }

        private IEnumerator PlayWithDelay(int index, ActivatorCallback callback = null)
        {
            float delay = this.m_delay;

            // Show(null) with m_defaultDelay {0, 0.25} starts index 0 at once and index 1 after
            // 0.25 seconds; Show(0.5f) delays every index 0.5 seconds.
            if (this.m_delay < 0)
            {
                delay = this.m_defaultDelay[index];
            }

            yield return new WaitForSeconds(delay);

            if (!string.IsNullOrEmpty(this.m_audioEventValue))
            {
                // The audio event is posted once per Animation, after that index's delay.
                WingroveRoot.Instance.PostEvent(this.m_audioEventValue);
            }

            if (this.m_randomAnimSpeed.Enabled == false)
            {
                this.m_animation[index][this.m_currentAnimationClip[index].name].speed = 1;
            }
            else
            {
                this.m_animation[index][this.m_currentAnimationClip[index].name].speed = Random.Range(this.m_randomAnimSpeed.Min, this.m_randomAnimSpeed.Max);
            }

            // Stop and Rewind restart the clip from its start, and Sample applies that first frame
            // at once.
            this.m_animation[index].Stop();
            this.m_animation[index].clip = this.m_currentAnimationClip[index];
            this.m_animation[index].Rewind();
            this.m_animation[index].Play();

            this.m_animation[index].Sample();

            // Only the last animation starts the wait for the whole group, so the callback runs once.
            if (index == this.m_animation.Length - 1 && !this.m_showing)
            {
                // we're animating off-screen
                this.StartCoroutine(this.DeactivateWhenHidden(callback));
            }
            else if (index == this.m_animation.Length - 1)
            {
                // we're animating on-screen
                this.StartCoroutine(this.CallbackWhenShown(callback));
            }

            // An idle clip is queued only after a show, and only where that index has a non-null
            // idle clip.
            if (this.m_currentAnimationClip[index] == this.m_animClipShow[index] &&
               this.m_animClipIdle.Length > 0 &&
               this.m_animClipIdle[index] != null)
            {
                if (this.m_crossfadeTime > 0)
                {
                    this.m_animation[index].CrossFadeQueued(this.m_animClipIdle[index].name, this.m_crossfadeTime);
                }
                else
                {
                    this.m_animation[index].PlayQueued(this.m_animClipIdle[index].name);
                }
            }

            // Colliders follow the target state as soon as each clip begins.
            this.m_active = this.m_showing;
            this.EnableColliders(this.m_enableColliders);

            yield return null;
        }

        private IEnumerator CallbackWhenShown(ActivatorCallback callback = null)
        {
            for (int i = 0; i < this.m_animation.Length; i++)
            {
                // Components are waited on in order, so the callback runs once none is still
                // playing its show clip.
                while (this.m_animation[i].IsPlaying(this.m_animClipShow[i].name))
                {
                    yield return null;
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator DeactivateWhenHidden(ActivatorCallback callback = null)
        {
            for (int i = 0; i < this.m_animation.Length; i++)
            {
                while (this.m_animation[i].IsPlaying(this.m_animClipHide[i].name))
                {
                    yield return null;
                }
            }

            if (callback != null)
            {
                callback();
            }

            // Deactivation comes last and runs the base OnDisable, clearing m_active.
            this.gameObject.SetActive(false);
        }

        private void GetColliders()
        {
            this.m_colliders = this.gameObject.GetComponentsInChildren<Collider>(true);
        }

        private void EnableColliders(bool enable)
        {
            if (this.m_colliders != null)
            {
                foreach (Collider collider in this.m_colliders)
                {
                    if (collider != null)
                    {
                        collider.enabled = enable;
                    }
                }
            }
        }

        [System.Serializable]
        private class MinMax
        {
            public bool Enabled;

            public float Min = 0.9f;

            public float Max = 1.1f;
        }
    }
}
