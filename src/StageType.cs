/// <summary>
/// The kind of a stage, as StageInfo.LevelType.
/// </summary>
public enum StageType
{
	Normal,
	Boss,
	Challenge,
	Treasure
}
