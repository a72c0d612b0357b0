using System;

public class VIPData
{
    /// <summary> VIP等级 </summary>
    public int VIPLevel;
    /// <summary> VIP到期时间 </summary>
    public DateTime ExpireDate;
}

/// <summary>
/// Every field is stored as a string, including the fee and the time.
/// </summary>
public class UserPurchaseData
{
    /// <summary> 优惠码 </summary>
    public string DiscountCode;
    /// <summary> 手机号 </summary>
    public string PhoneNum;
    /// <summary> 总费用 </summary>
    public string TotalFee;
    /// <summary> 单笔支付时间 </summary>
    public string PurchaseTime;
}
