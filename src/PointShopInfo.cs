/// <summary>
/// One slot of the expedition medal shop: what it sells, for how many medals, and whether it is
/// sold out.
/// </summary>
public class PointShopInfo
{
    public PointShopType type;
    public int code;
    public int value;
    public int price;
    public bool isSoldOut;

    public PointShopInfo(PointShopType type, int code, int value, int price, bool isSoldOut)
    {
        this.type = type;
        this.code = code;
        this.value = value;
        this.price = price;
        this.isSoldOut = isSoldOut;
    }
}
