// A block that takes over the moves of the blocks entering its area (canon, fan, magnet, inventory cleaner): see BtmBlockManager.AddBlockMoveHandler.
public interface IBlockMoveHandler
{
	void UpdateHandleBlockMoveArea();
	bool CanHandleBlockMove(BtmBlockBase _block, MoveInfo _moveInfo, out int _dirx, out int _diry);
	void HandleBlockMove(BtmBlockBase _block, int _dirx, int _diry);
}
