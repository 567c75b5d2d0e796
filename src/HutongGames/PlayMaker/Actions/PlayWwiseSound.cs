/*
 * Plays a sound in one of two ways. Ordinary sounds are posted as a Wwise event on the target
 * object. Voice overs are sent through SoundManager.PlayVO with the append and playAfterCurrent
 * flags. When isReplacedBy is set, Preferences records whether the voice over has played: the
 * first time it plays and is marked, and later times play the replacement instead, or nothing for
 * "[NONE]". An empty event name only logs a message.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Lifeline")]
	public class PlayWwiseSound : FsmStateAction
	{
		[RequiredField]
		[Tooltip("Sound to Play")]
		[UIHint(UIHint.Variable)]
		public string eventToPlay;
		
		[Tooltip("The GameObject to play the sound on")]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("Is Voice Over event")]
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public bool isVoiceOver;
		[UIHint(UIHint.Variable)]
		[Tooltip("Voice Over event plays after current VO, resets list")]
		[RequiredField]
		public bool playAfterCurrent;
		[UIHint(UIHint.Variable)]
		[Tooltip("Play this voice over after all other VOs in current list have finished")]
		[RequiredField]
		public bool append = true;
		
		[UIHint(UIHint.Variable)]
		[Tooltip("Is Voice Over replaced by another voice over when it has already been played before, [NONE]")]
		public string isReplacedBy;

		public override void OnEnter()
		{
			PlaySound();
			Finish();
		}
		
		void PlaySound()
		{
			if(!isVoiceOver)
			{
				GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
				if(eventToPlay != string.Empty)
				{
					AkSoundEngine.PostEvent(eventToPlay, go);
				}
				else
				{
					Logger.Log("No sound event specified", Logger.LogMessageType.Normal);
				}

			}
			else 
			{
				if(eventToPlay != string.Empty) 
				{
					// This writes the append field itself, so once playAfterCurrent is set, append
					// stays false on every later entry of this instance.
					if(playAfterCurrent)
						append=false; 
					
					// An empty isReplacedBy skips the played-before check entirely, so the voice
					// over plays every time and is never recorded.
					if(isReplacedBy != string.Empty)
					{
						bool filterOut = Preferences.GetAudioHasPlayed(eventToPlay);
						if(filterOut)
						{
							//dont play do nothing except if we want to play replaced by
							if(!isReplacedBy.Equals("[NONE]"))
							{
								// The replacement is queued with false as the third argument,
								// whatever playAfterCurrent is.
								SoundManager.Instance.PlayVO(isReplacedBy, append, false);
							}
						}
						else //if we havent played this voice over yet do so and set our preferences
						{
							SoundManager.Instance.PlayVO(eventToPlay, append, playAfterCurrent);
							// The flag is set right after PlayVO is called, so the next entry of
							// any action with this event takes the replacement branch.
							Preferences.SetAudioHasPlayed(eventToPlay, true);
						}
					}
					else
					{	
						SoundManager.Instance.PlayVO(eventToPlay, append, playAfterCurrent);		
					}
				}
				else
				{
					Logger.Log("No voice over event specified", Logger.LogMessageType.Normal);
				}
			}
		}
	}
}
