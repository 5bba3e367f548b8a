/// <summary>
/// How a node animation player stops its last looping node
/// </summary>
public enum StopMode
{
	Immediate,	// the animation stops at once
	PlayOut,	// the node plays its out clip, then stops
}
