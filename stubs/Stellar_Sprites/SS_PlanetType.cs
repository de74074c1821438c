// Stand-in for the planet sprite package's planet type enum (Stellar_Sprites).
namespace Stellar_Sprites
{
	public enum SS_PlanetType { Terrain = 0, Circle }
}
