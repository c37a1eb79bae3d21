using LitJson;


namespace MeldeRia
{
	/// <summary>
	/// Holds the replay data the battle helper shows; a newly chosen replay clears it.
	/// </summary>
	public class SenBattleHelperUI
	{
		public JsonData current_replay_data;


		private SenBattleHelperUI() {}
		private static SenBattleHelperUI instance;
		public static SenBattleHelperUI GetInstance()
		{
			if (instance == null) {
				instance = new SenBattleHelperUI();
			}
			return instance;
		}
	}
}
