/*
 * Checks what the player gains from kills and bonuses in a loaded level. Far places enemies in a
 * row on the far side of the planet. Load creates them in the extras callback of Level.Load, so
 * setup can change them before play. Kills are made by calling OnPlayerDamage with 9999, and
 * Global.use is read for experience, bounty, kills, rage and rank.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RewardTests
{
    /// <summary>Enemies out of the player's reach, on the far side of the planet.</summary>
    static kb[] Far(int count) => Enumerable.Range(0, count).Select(i => Level.Enemy(new Vector3(i - count / 2f, -1, 0.5f)).GetComponent<kb>()).ToArray();

    static kb[] Load(int count, System.Action<kb[]> setup = null)
    {
        kb[] enemies = null;
        Level.Load(extras: () =>
        {
            enemies = Far(count);
            setup?.Invoke(enemies);
        });
        return enemies;
    }

    [Fact]
    public void AKillTagsTheCorpsePaysXpAndBountyTimesRageDropsABonusAndFiresItsEvent()
    {
        var enemies = Load(2, e =>
        {
            e[0].GetComponent<BrainEnemy>().bonusChance = 1;
            // The first enemy gets bonusChance 1 and an OnDeath event that opens a portal. The
            // exit portal is made event dependent with a capacity of 1.
            e[0].events = new[] { new cEvent { type = GameEventType.OnDeath, action = GameEventAction.OpenPortal } };
            var portal = GameObject.Find("portal_out").GetComponent<PortalInit>();
            portal.eventDependent = true;
            portal.capacity_max = 1;
        });
        enemies[0].OnPlayerDamage(9999);
        Host.Run(0.5f);
        Assert.True(enemies[0].CompareTag("Corpse"));
        Assert.Equal(48, Global.use.experience_cur);
        Assert.Equal(67, Global.use.bounty);
        Assert.Equal(1f, Global.use.kills);
        enemies[1].OnPlayerDamage(9999);
        Host.Run(1.5f);
        Assert.Single(Host.objects, o => o.name.StartsWith("bonus_"));
        // The second kill adds 2 × 67 bounty with rage at 2, leaves exactly one bonus, and
        // activates the portal. The first corpse is gone by then, and within 3 s rage falls back
        // to 0.
        Assert.Equal(67 + 2 * 67, Global.use.bounty);
        Assert.Equal(2, Global.use.rage_cur);
        Assert.True(GameObject.Find("portal_out").GetComponent<PortalInit>().isActive);
        Assert.False(enemies[0]);
        Host.Run(3f);
        Assert.Equal(0, Global.use.rage_cur);
    }

    [Fact]
    public void EveryHundredXpIsALevelWithFullHealthAndAPerkPointAndKillsRaiseTheRank()
    {
        var enemies = Load(9, e => e[0].bonusQuota = 30);
        var player = Global.use.plr_bS.cS;
        player.health_cur = 10;
        enemies[0].OnPlayerDamage(9999);
        Host.Run(1.5f);
        // One kill of the enemy with bonusQuota 30 brings the player to level 2 with 20 experience
        // left over and one perk point. Health is refilled from 10 to the maximum, and button_3 is
        // enabled.
        Assert.Equal(2, player.level);
        Assert.Equal(20, Global.use.experience_cur);
        Assert.Equal(1, Common.perks.perkPoints);
        Assert.Equal(player.health_max, player.health_cur);
        Assert.Equal(Common.perks.achievements[0].name, GameObject.Find("name").GetComponent<TextMesh>().text);
        Assert.False(GameObject.Find("button_3").GetComponent<ButtonInit>().isDisabled);
        var health = player.health_max;
        foreach (var enemy in enemies.Skip(1)) enemy.OnPlayerDamage(9999);
        Host.Run(1f);
        // Killing the other eight raises rank to 1 and health_max, and it posts a message with
        // index 1 and the text " 1".
        Assert.Equal(1, Global.use.rank);
        Assert.True(player.health_max > health);
        Assert.Contains(Common.msg.messages.Cast<cMessage>(), m => m.index == 1 && m.add == " 1");
    }

    [Fact]
    public void BonusesInTheMagnetFlyInAndGiveTheirValueWhileAnUnclaimedOneBlinksOut()
    {
        Load(0);
        var magnet = Scenes.Make("magnet", Global.use._player, 2);
        magnet.tag = "Magnet";
        ((MagnetInit)magnet.AddComponent(typeof(MagnetInit))).RebuildMagnet(2);
        var player = Global.use.plr_bS.cS;
        player.health_cur = 20;
        var at = Global.use._player.position + Global.use._player.up * 0.5f;
        // Bonus types 1 to 5 appear half a unit above the player inside the magnet. One more type
        // 1 bonus appears on the surface to the right.
        for (var type = 1; type <= 5; type++) Global.use.StartCoroutine(Global.use.Bonus(type, at));
        Global.use.StartCoroutine(Global.use.Bonus(1, Level.Surface(Vector3.right)));
        Host.Run(2f);
        Assert.Equal(10, Global.use.experience_cur);
        Assert.Equal(42, Global.use.bounty);
        Assert.True(player.health_cur >= 70);
        Assert.Equal(1, player.cargo_cur);
        Assert.Equal(1, Global.use.rank);
        // After 2 s only the distant bonus remains. Within 10 more seconds it disappears without
        // adding experience.
        Assert.Single(Host.objects, o => o.name.StartsWith("bonus_"));
        Host.Run(10f);
        Assert.DoesNotContain(Host.objects, o => o.name.StartsWith("bonus_"));
        Assert.Equal(10, Global.use.experience_cur);
    }
}
