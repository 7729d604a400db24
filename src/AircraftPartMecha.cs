/// <summary>
/// Fills both input hooks with empty bodies, so this part reacts to no input events.
/// </summary>
public class AircraftPartMecha : AircraftPart
{
    protected override void StartListeningToInputHandlerEvents()
    {
        
    }
    protected override void StopListeningToInputHandlerEvents()
    {
        
    }
}
