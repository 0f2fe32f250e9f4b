namespace Survivor
{
    /// <summary>
    /// Direct shot whose execute area is the rocket's blast; it is set up on the component.
    /// </summary>
    public class AIActionDirectRocket : AIActionDirectShoot
    {
    }
}
