/*
 * Stores one diamond-exchange entry's id and amounts, and SetData writes the diamond and cash
 * amounts into its two labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyItem : MonoBehaviour
{
    public Text DiamondNumText;
    public Text CashNumText;

    private int _itemId;
    private long _diamondNum;
    private long _cashNum;

    public void SetData(int id, long dNum, long cNum)
    {
        _itemId = id;
        _diamondNum = dNum;
        _cashNum = cNum;
        DiamondNumText.text = _diamondNum.ToString();
        CashNumText.text = _cashNum.ToString();
    }
}
