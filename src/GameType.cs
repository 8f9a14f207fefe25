public enum GameType
{
	LimitedFuel,
	CollectedItem
}
