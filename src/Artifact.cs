/// <summary>
/// An artifact entry; the game keeps its artifacts as prefabs and saved grades.
/// </summary>
public class Artifact
{
}
