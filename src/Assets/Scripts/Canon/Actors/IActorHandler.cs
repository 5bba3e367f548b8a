// An actor being moved by someone else (the robot's grab, the canon): told each step of the handling.
public interface IActorHandler
{
	void OnHandlingBegin();
	void OnHandlingEnd(int _dirx, int _diry);
	void OnHandlingHide();
	void OnHandlingShow();
	/// <summary>
	/// Only x and y are passed here; depth arrives separately through OnHandlingDepth.
	/// </summary>
	void OnHandlingMove(float _x, float _y);
	void OnHandlingDepth(float _z);
	void OnHandlingRotate(float _rz);
	void OnHandlingImpulse(eDirection _direction, float _speed);
}
