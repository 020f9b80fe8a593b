/// <summary>
/// Item slots by type, as indexes into ItemManagementSystem.singleItemList.
/// </summary>
public class ItemScript
{
	public enum ItemTypes
	{
		Hairdryer = 3,
	}
}
