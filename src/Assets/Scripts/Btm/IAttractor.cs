// What draws actors to itself (the robot's mouth, the canon): the attracted actor flies to the anchor, then is collected.
public interface IAttractor
{
	float GetAnchorX(ActorBase _requester);
	float GetAnchorY(ActorBase _requester);
	void SetAttractionSource(float _x, float _y);
	float GetAttractionSourceX();
	float GetAttractionSourceY();
	void Collect(ActorBase _actor, int _dirx, int _diry);
}
