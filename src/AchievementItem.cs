using System;
using UnityEngine;
using RENROREX.Achievements;
using RENROREX.Signals;

/// <summary>
/// A row of the achievement list: what the achievement asks, the progress towards it and its
/// reward. Touching a completed row whose reward is not collected yet collects it. The first row of
/// each group also holds the group's header, whose status text shows the group's statistic.
/// </summary>
public class AchievementItem : MonoBehaviour
{
	public TextMesh description;

	public TextMesh progress;

	public TextMesh reward;

	/// <summary>
	/// Set only on the first row of a group, by AchievementManager; the prefab has none.
	/// </summary>
	[System.NonSerialized]
	public TextMesh groupStatus;

	public TextMeshLocale groupStatusLocale;

	private Achievement m_achievement;

	private TextMeshParameters m_descriptionParameters;

	void Awake()
	{
		m_descriptionParameters = new TextMeshParameters(description);
		// The row's touch area reports to the row itself.
		tk2dUIItem item = GetComponent<tk2dUIItem>();
		item.sendMessageTarget = gameObject;
		item.SendMessageOnClickMethodName = "OnItemClicked";
	}

	public string AchievementID()
	{
		return m_achievement.Name;
	}

	/// <summary>
	/// The description names the achievement's target, e.g. how many metres to fly.
	/// </summary>
	public void SetAchievement(Achievement achievement)
	{
		m_achievement = achievement;

		Localizer.ResolveDynamicToTextMesh(description, m_descriptionParameters, achievement.DescriptionTextId, achievement.targetValue);
		progress.text = string.Format("{0:0}/{1:0}", Mathf.Min(achievement.currentValue, achievement.targetValue), achievement.targetValue);
		reward.text = achievement.Reward.ToString();

		if (groupStatus != null)
		{
			groupStatus.text = Localizer.Instance.Resolve(achievement.Group.StatDescriptionTextId, GroupStatistic()).translation;
		}
	}

	/// <summary>
	/// The header's localised text then shows the group's statistic instead of its own text, in
	/// whichever locale is chosen.
	/// </summary>
	public void AttachLocaleDelegates()
	{
		if (groupStatusLocale != null)
		{
			groupStatusLocale.textId = m_achievement.Group.StatDescriptionTextId;
			groupStatusLocale.arguments = () => new object[] { GroupStatistic() };
		}
	}

	/// <summary>
	/// The statistic is the achievement's current value; a time is kept in hours and shown as
	/// hours, minutes and seconds.
	/// </summary>
	private object GroupStatistic()
	{
		if (!m_achievement.Group.ShowStatValue)
		{
			return null;
		}
		if (m_achievement.Group.IsTimeSpan)
		{
			TimeSpan time = TimeSpan.FromHours(m_achievement.currentValue);
			return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}
		return Mathf.FloorToInt(m_achievement.currentValue);
	}

	void OnItemClicked(tk2dUIItem item)
	{
		if (m_achievement.Achieved && !m_achievement.RewardCollected)
		{
			new BubbleSignal(transform).Dispatch(new AchievementRewardCollected(m_achievement));
		}
	}
}
