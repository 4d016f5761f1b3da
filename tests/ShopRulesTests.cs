/*
 * Drives the game through scripted taps and waits inside Fresh.Run, then checks coins, popup
 * texts, screen contents and saved equipment against the spending rules. Each test starts from
 * Play.Returning, sometimes with a starting balance, chains commands through Do and Until, and
 * ends with NoErrors.
 */
using Xunit;

/// <summary>
/// The rules of spending: boosters beyond the balance and equipped items taken off.
/// </summary>
public class ShopRulesTests
{
    [Fact]
    public void A_booster_beyond_the_balance_refunds_the_picks_and_opens_the_coin_shop() => Fresh.Run(() =>
    {
        // The three booster picks leave 40 coins, and the refund below brings the balance back to
        // 200, so together they cost 160.
        var play = Play.Returning().Do("tap PlayButton", "wait 1", "tap MoreCoinsBooster", "tap MorePowerBooster", "tap ShieldBooster");
        Assert.Equal(40, play.Coins);
        play.Do("tap FullPowerBooster");
        Assert.Equal("NOT ENOUGH COINS", play.Text("PopupTitle"));
        // The refused pick is not charged, so the balance stays at 40.
        Assert.Equal(40, play.Coins);
        play.Do("tap PopupOkButton", "wait 1");
        Assert.Equal(200, play.Coins);
        Assert.Contains("scene: ShopScene", play.Screen);
        Assert.Equal("COINS", play.Text("ShopTitle"));
        play.NoErrors();
    });

    [Fact]
    public void A_saved_pick_beyond_the_balance_is_dropped_and_the_other_picks_are_still_charged() => Fresh.Run(() =>
    {
        var play = Play.Returning().Do("tap PlayButton", "wait 1", "tap FullPowerBooster", "tap ShieldBooster", "tap PlayButton", "wait 1");
        // Retrying replays the picks saved from the last run, and the balance cannot cover all of
        // them.
        play.Until(() => play.Hero.IsIntroDone).Do("tap OptionsButton", "tap RetryButton", "wait 1");
        Assert.Equal("NOT ENOUGH COINS", play.Text("PopupTitle"));
        Assert.Equal(0, play.Coins);
        play.Do("tap PopupCloseButton", "wait 0.5", "tap PlayButton", "wait 1").Until(() => play.Hero.IsIntroDone);
        // Shield was charged and granted, but the full power pick was dropped, so the power meter
        // is below its maximum.
        Assert.True(GameManager.Instance.HasShield);
        Assert.NotEqual(SkyDragonPowerManager.Instance.SkyDragonPowerMaxAmount, SkyDragonPowerManager.Instance.SkyDragonPowerAmount);
        play.NoErrors();
    });

    [Fact]
    public void Taking_off_the_equipped_item_empties_its_slot() => Fresh.Run(() =>
    {
        // Starts with 300 coins; the two confirmations leave Flame equipped, as the next line
        // checks.
        var play = Play.Returning(300).Do("tap ShopButton", "wait 1", "tap Sky Dragons", "tap Flame Dragon", "tap PopupOkButton", "tap PopupOkButton", "wait 0.5");
        Assert.Equal("Flame", UserDataManager.Instance.dragonEquip.equippedItemCode);
        Assert.Contains("EntryTitle \"Flame Dragon\", EntryCostText \"EQUIPPED\"", play.Screen);
        play.Do("tap Flame Dragon");
        Assert.Equal("UNEQUIP", play.Text("PopupOkButtonLabel"));
        play.Do("tap PopupOkButton", "wait 0.5");
        // Reading through SaveCore checks that the empty code reached the saved data, not only
        // memory.
        Assert.Equal(string.Empty, SaveCore.GetDragonEquip().equippedItemCode);
        Assert.Contains("EntryTitle \"Flame Dragon\", EntryCostText \"EQUIP\"", play.Screen);
        play.NoErrors();
    });

    [Fact]
    public void A_purchase_the_store_pays_grants_its_coins() => Fresh.Run(() =>
    {
        var play = Play.Returning().Do("tap ShopButton", "wait 1", "tap Coins");
        // The flag is set before the tap so that the store stub pays for the purchase that
        // follows.
        UnityEngine.Purchasing.UnityPurchasing.PayNextPurchase = true;
        play.Do("tap Bag of Coins", "tap PopupOkButton");
        Assert.Equal("RECEIVED", play.Text("PopupTitle"));
        Assert.Equal(500, play.Coins);
        play.NoErrors();
    });
}
