/*
 * Multiplayer pause that mutes the microphone on entry and unmutes it before resuming through the
 * base ContinueGame.
 */
namespace GameState.LockedInStates
{
    public class MultiplayerPauseState : PlayerPauseState
    {
        public MultiplayerPauseState()
            : base()
        {

        }

        public override void Enter()
        {
            Singleton<SoundManager>.Instance.ToggleMicrophone(false);
            base.Enter();
        }

        public override void ContinueGame()
        {
            Singleton<SoundManager>.Instance.ToggleMicrophone(true);
            base.ContinueGame();
        }
    }
}
