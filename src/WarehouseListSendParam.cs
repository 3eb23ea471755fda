/// <summary>
/// Request body naming the warehouse and which data type to list.
/// </summary>
public class WarehouseListSendParam {
	public int dataType;
	public int warehouseId;
	
	public static int DetailDataType = 1;
}
