/// <summary>
/// Old version of physic controller with simulated physics.
/// </summary>
public class SimulatedPhysicController : PhysicController
{
}
