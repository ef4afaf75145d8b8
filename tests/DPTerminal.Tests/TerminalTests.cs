/*
 * Checks the two ways a Terminal is saved, each on an address that no other test uses.
 */
using System;
using DPTerminal.AttendanceSystemBase;
using Xunit;

namespace DPTerminal.Tests
{
    public class TerminalTests
    {
        [Fact]
        public void FirstUseRegistersTheTerminalInSmartCardMode()
        {
            string ip = Rows.NewIpAddress();
            // The address is new, so no terminal is found yet.
            Assert.Null(Terminal.GetTerminalByIpAddress(ip));

            // The test expects SaveToDb to store SmartCard whatever mode is given, append " dne "
            // and more to the note, and set the sync date to today.
            new Terminal { IpAddress = ip, Note = "Vytvořeno automaticky", Mode = Terminal.TerminalMode.Fingerprint }.SaveToDb();

            Terminal terminal = Terminal.GetTerminalByIpAddress(ip);
            Assert.Equal(Terminal.TerminalMode.SmartCard, terminal.Mode);
            Assert.StartsWith("Vytvořeno automaticky dne ", terminal.Note);
            Assert.Equal(DateTime.Today, terminal.DateOfSync);
            Assert.Equal(ip, Terminal.GetTerminalById(terminal.TerminalId).IpAddress);
            Assert.Contains(Terminal.GetTerminals(), t => t.TerminalId == terminal.TerminalId && t.IpAddress == ip);
        }

        [Fact]
        public void SaveToDatabaseKeepsItsOwnModeAndNote()
        {
            string ip = Rows.NewIpAddress();

            // SaveToDatabase, by contrast, keeps the mode and note as given and leaves the sync
            // date at its default.
            new Terminal { IpAddress = ip, Note = "Vrátnice", Mode = Terminal.TerminalMode.Combination }.SaveToDatabase();

            Terminal terminal = Terminal.GetTerminalByIpAddress(ip);
            Assert.Equal(Terminal.TerminalMode.Combination, terminal.Mode);
            Assert.Equal("Vrátnice", terminal.Note);
            Assert.Equal(default(DateTime), terminal.DateOfSync);
        }
    }
}
