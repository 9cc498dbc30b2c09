/*
 * Holds one achievement's mutable state: per-platform IDs, unlock and reward flags, progress
 * values and the group it belongs to.
 */
namespace RENROREX.Achievements
{
	public class Achievement
	{
		public string PlayServiceId { get; set; }
		public string GameCenterId { get; set; }

		public bool Achieved { get; set; }
		public bool RewardCollected { get; set; }
		
		public string Name { get; set; }
		
		public string DescriptionTextId { get; set; }
		public int Reward { get; set; }
		public int TrophyId { get; set; }
		public AchievementGroup Group { get; set; }

		/// <summary>
		/// Progress is stored as plain floats, and nothing here derives Achieved from these two
		/// values.
		/// </summary>
		public float currentValue { get; set; }
		public float targetValue { get; set; }

		public object Data { get; set; }
	}
}
