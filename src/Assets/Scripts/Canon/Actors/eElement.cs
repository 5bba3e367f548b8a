// What an actor passes to the actors it touches (ActorBase.OnElementContact, MaterialBehavior.Element).
public enum eElement
{
	None,
	Neutral,
	Fire,
	Air,
	TNTBlow,
	LaserBeam,
	MagnetBeam,
	HighVoltageBeam,
	ResetBeam,
}
