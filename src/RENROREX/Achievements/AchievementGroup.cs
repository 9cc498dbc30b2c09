/*
 * Plain data describing an achievement group's icon and how its stat value is shown.
 */
namespace RENROREX.Achievements
{
	public class AchievementGroup
	{
		public int GroupId { get; set; }
		public int IconId { get; set; }
		public string StatDescriptionTextId { get; set; }
		public bool ShowStatValue { get; set; }
		public bool IsTimeSpan { get; set; }
	}
}
