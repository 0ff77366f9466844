/// <summary>
/// Gacha detail.
/// </summary>
public class GachaDetail {
	/// <summary>
	/// The identifier.
	/// </summary>
	public int id;
	/// <summary>
	/// The cost.
	/// </summary>
	public int cost;
	/// <summary>
	/// The banner.
	/// </summary>
	public string banner;
	
	/// <summary>
	/// Holds a draw's id, its cost and the banner shown for it.
	/// </summary>
	public GachaDetail (int id, int cost, string banner){
		this.id = id;
		this.cost = cost;
		this.banner = banner;
	}
}
