/*
 * SetDirty takes an Fsm and does nothing, and the class keeps no state.
 */
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker
{
	public class UpdateHelper
	{
		public UpdateHelper()
		{
		}

		public static void SetDirty(Fsm fsm)
		{
		}
	}
}
