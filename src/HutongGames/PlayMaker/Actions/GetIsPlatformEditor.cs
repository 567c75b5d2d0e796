using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Lifeline")]
    public class GetIsPlatformEditor : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in a bool variable.")]
        public FsmBool store;

        public override void OnEnter()
        {
            #if UNITY_EDITOR_WIN || UNITY_EDITOR_OSX
            store.Value = true;
            #else
            store.Value = false;
            #endif
            Finish();
        }
    }
}
