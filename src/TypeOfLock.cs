public enum TypeOfLock
{
	Simple,
	Shop
}
