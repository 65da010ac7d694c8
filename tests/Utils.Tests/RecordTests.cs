/*
 * Tests for Record's typed getters, check-list flag strings and copy. Order exposes a nested
 * Customer record through getIRecord, so dotted paths such as "Customer.Name" read from inside
 * that record.
 */
using System;
using Xunit;

namespace Utils.Tests
{
    public class RecordTests
    {
        /// <summary>
        /// Only the member name "Customer" resolves to a nested record. Any other prefix gets null,
        /// so "Other.Name" reads as null.
        /// </summary>
        class Order : Record
        {
            public Record Customer = new Record("Name", "Ann", "Visits", "3");

            public override IRecord getIRecord(string member)
            {
                return member == "Customer" ? Customer : null;
            }
        }

        [Fact]
        public void Getters_ConvertOrGiveDefaults_AndFollowDottedPaths()
        {
            var r = new Order();
            r.set("Count", "12");
            r.set("One", 1);
            r.set("Two", 2);
            r.set("When", new DTime(new DateTime(2020, 1, 2, 3, 4, 5)));
            Assert.Equal(12, r.getInt("Count"));
            Assert.Equal(7, r.getInt("Missing", 7));
            Assert.Equal(2.5, r.getDouble("Missing", 2.5));
            Assert.Equal(3u, r.getUInt("Customer.Visits"));
            Assert.Equal("Ann", r.getString("Customer.Name"));
            Assert.Null(r.get("Other.Name"));
            Assert.Equal("", r.getString("Missing"));
            // One reads as true and Two as false, so getBool treats only 1 as true, not every
            // nonzero value.
            Assert.True(r.getBool("One"));
            Assert.False(r.getBool("Two"));
            Assert.Equal(new DateTime(2020, 1, 2), r.getDate("When").Date);
            // "Ann" is not a number, so getInt throws FormatException instead of falling back to a
            // default.
            Assert.Throws<FormatException>(() => r.getInt("Customer.Name"));
        }

        [Fact]
        public void CheckListFlags_PadAndReplace()
        {
            var r = new Record("Flags", "10");
            // Index 4 lies past the end of "10", so the gap is padded with zeros: "10" becomes
            // "10001".
            r.setCheckListValue("Flags", 4, true);
            Assert.Equal("10001", r.getString("Flags"));
            // An index inside the string is replaced in place and the length stays at five.
            r.setCheckListValue("Flags", 0, false);
            Assert.Equal("00001", r.getString("Flags"));
            Assert.True(r.getCheckListValue("Flags", 4));
            // Out-of-range reads, past the end or negative, give false, while adding at a negative
            // index returns null.
            Assert.False(r.getCheckListValue("Flags", 9));
            Assert.False(r.getCheckListValue("Flags", -1));
            Assert.Null(Record.addCheckListValue("1", -1, true));
        }

        [Fact]
        public void Copy_ClearsTarget_TakesIncluded_LessSkipped()
        {
            var from = new Record("a", 1, "b", 2, "c", 3);
            var to = new Record("z", 9);
            // The target loses "z", gets "a" and "b" from the include list, then drops "b" because
            // it is skipped, which leaves only "a".
            Record.copy(from, to, new[] { "a", "b" }, new[] { "b" });
            Assert.Equal(new[] { "a" }, to.keys());
        }
    }
}
