/// <summary>
/// Subclass instances add themselves to Manager.input on construction and remove themselves when
/// the garbage collector finalizes them.
/// </summary>
public abstract class BtmInputListener
{
    protected BtmInputListener()
    {
        Manager.input.Add(this);
    }

    /// <summary>
    /// Finalizer timing is set by the garbage collector, not by the caller.
    /// </summary>
    ~BtmInputListener()
    {
        Manager.input.Remove(this);
    }
}
