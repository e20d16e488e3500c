/// <summary>
/// The third kind of drone; it follows its player as Drone1 does.
/// </summary>
public class Drone3 : Drone1
{
}
