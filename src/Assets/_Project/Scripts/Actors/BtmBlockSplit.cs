// A plain block of the level format: its behaviour is its material's (MaterialBehavior) and BtmBlockBase's.
public class BtmBlockSplit : BtmBlockBase
{
}
