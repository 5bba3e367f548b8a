// A plain tile of the level format: its behaviour is its material's (MaterialBehavior) and BtmBlockBase's.
public class BtmMoveTile : BtmBlockBase
{
}
