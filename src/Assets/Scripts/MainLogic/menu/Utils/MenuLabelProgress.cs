/// <summary>
/// Rewrites each assigned progress label from the current game profile every frame, skipping
/// unassigned labels and doing nothing while no profile is loaded. Counts use labelFormat and
/// completion uses labelFormatPercent, each filling the {0} slot.
/// </summary>
public class MenuLabelProgress : BaseMonoBehaviour
{
	public UILabel memoryBlockCount;
	public UILabel memoryBarCount;
	public UILabel bonusKeyCount;
	public UILabel percentCount;

	public string labelFormat = "{0} x";
	public string labelFormatPercent = "{0}%";

	protected void Update()
	{
		if (BtmGameProfile.current==null)
		{
			return;
		}

		if (memoryBlockCount)
		{
			memoryBlockCount.text = labelFormat.format(BtmGameProfile.current.memoryBlockCount);
		}

		if (memoryBarCount)
		{
			memoryBarCount.text = labelFormat.format(BtmGameProfile.current.memoryBarCount);
		}

		if (bonusKeyCount)
		{
			bonusKeyCount.text = labelFormat.format(BtmGameProfile.current.bonusKeyCount);
		}

		if (percentCount)
		{
			percentCount.text = labelFormatPercent.format(BtmGameProfile.current.completionPercent);
		}
	}
}
