// The city designer's calls on cycles, cells, lots and the terrain blend (filled by the city
// framework part 2 issue).
public static class CityBlocks
{
    public static void Run(CityScene scene)
    {
    }
}
