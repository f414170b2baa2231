/*
 * Checks that Tiger takes the default chip, that Crab takes the 100 chip, and that each stake is
 * taken from the balance until the Crab stake stops growing.
 */
using Xunit;

namespace Games.Tests
{
    public class TigerPrawnCrabTests
    {
        [Fact]
        public void ChipsAndBetsAddUpUntilTheMaximumBet()
        {
            // the player's own balance (demo: 1000), left as it is
            Assert.Equal("1000", World.Shown(World.Open("TigerPrawnCrab"), "TextBalance"));
            Assert.Equal(1000, MainController.Instance().balance);
            World.Do("click BetTiger");
            World.Do("click Chip100");
            string screen = World.Do("click BetCrab");
            Assert.Equal("110", World.Shown(screen, "TextTotalBet"));
            Assert.Equal("890", World.Shown(screen, "TextBalance"));
            // The default chip of 10 went on Tiger and the 100 chip on Crab: 10 + 100 = 110
            // staked, and 1000 - 110 = 890 left.
            Assert.Equal(new[] { 10, 0, 100, 0, 0, 0 }, World.Get<TigerPrawnCrabMain>("TigerPrawnCrab").CurrentBets);

            // Four more 100 clicks on Crab raise it only to 400, not 500, so one click is refused
            // and the total stops at 410.
            for (int i = 0; i < 4; i++)
            {
                screen = World.Do("click BetCrab");
            }
            Assert.Equal("410", World.Shown(screen, "TextTotalBet"));
            Assert.Equal(400, World.Get<TigerPrawnCrabMain>("TigerPrawnCrab").CurrentBets[2]);
        }
    }
}
