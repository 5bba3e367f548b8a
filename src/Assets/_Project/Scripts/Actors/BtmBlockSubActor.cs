// A cell of a bigger actor (BtmBlockBigMama): it holds the grid cell and passes the elements it receives to its owner.
public class BtmBlockSubActor : BtmBlockBase
{
    // the actor this cell belongs to (set by the owner), or null while alone
    public ActorBase Owner { get; set; }

    public override void OnElementContact(ActorBase _sourceOrNil, eElement _element, int _dirx, int _diry)
    {
        if (Owner != null)
            Owner.OnElementContact(_sourceOrNil, _element, _dirx, _diry);
        else
            base.OnElementContact(_sourceOrNil, _element, _dirx, _diry);
    }

    public override void OnElementContactEnd(ActorBase _sourceOrNil, eElement _element)
    {
        if (Owner != null)
            Owner.OnElementContactEnd(_sourceOrNil, _element);
        else
            base.OnElementContactEnd(_sourceOrNil, _element);
    }
}
