// The four grid directions, in the order of ActorBase.N, S, W, E, U (ActorBase.Neighbour, DirAngleZ...).
public enum eDirection
{
	North	= ActorBase.N,
	South	= ActorBase.S,
	West	= ActorBase.W,
	East	= ActorBase.E,
	Unknown	= ActorBase.U,
	Any,
}
