/// <summary>
/// The second kind of drone; it follows its player as Drone1 does.
/// </summary>
public class Drone2 : Drone1
{
}
