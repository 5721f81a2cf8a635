using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : Game
{
    [Fact]
    public void CoinPackBoughtAfterAnEventGoesToTheMenuShowingIt()
    {
        Load("MainMenu");
        Run("CarSelector Select\nMenuManager MainMenu\nwait 0.5");
        Load("TheOval_Event_1");
        Load("MainMenu");
        PlayerPrefs.SetInt("coinBalance", 20000);
        Load("MainMenu");
        UnityPurchasing.testStorePays = true;
        Run("PurchaseManager BuyConsumable difd_10k");
        Assert.Equal(30000, PlayerPrefs.GetInt("coinBalance"));
        Assert.Equal("30000", Find<UnityEngine.UI.Text>("CoinBalanceText").text);
    }
}
