/// <summary>
/// Holds a Parts and an IsNew flag, both passed to the constructor.
/// </summary>
public class GachaData
{
	public Parts Parts;
	public bool IsNew;

	public GachaData(Parts parts, bool isNew)
	{
		Parts = parts;
		IsNew = isNew;
	}
}
