using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Games.Tests
{
    /// <summary>The slot tests' base: every slotArcadeResult the game receives, in order; money and the line numbers shown.</summary>
    public abstract class SlotTests : IDisposable
    {
        protected readonly List<Dictionary<string, string>> replies = new List<Dictionary<string, string>>();

        protected SlotTests()
        {
            // Set, not added: a handler a game of an earlier test left behind goes too.
            SlotMachineApiController.myCallback = Record;
        }

        public void Dispose()
        {
            SlotMachineApiController.myCallback -= Record;
        }

        private void Record(string reply)
        {
            if (reply.Contains("slotArcadeResult"))
            {
                replies.Add(JObject.Parse(reply)["slotArcadeResult"].ToObject<Dictionary<string, string>>());
            }
        }

        /// <summary>The line numbers showing: their labels read "n: n".</summary>
        protected static string[] LineNumbers(string screen)
        {
            return Regex.Matches(screen, @"^(\d+): \1\r?$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
        }

        protected static decimal Money(string s)
        {
            return decimal.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
