/// <summary>
/// A video of the catalogue.
/// </summary>
public class ActivityVideoRaw : ActivityInterface
{
}
