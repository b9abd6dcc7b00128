/// <summary>
/// Names three coordinate spaces, Local, World and Transform, numbered 0 to 2.
/// </summary>
public enum CCCoordinate
{
	Local,
	World,
	Transform
}
