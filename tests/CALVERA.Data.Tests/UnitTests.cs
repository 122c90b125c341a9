/*
 * Covers unit storage through UnitService and how the XML lands in the Units table. StoredRow
 * opens its own Compact connection to inspect the raw Data and Compressed columns. Units saved
 * with and without CALVERAConfig.UseDbCompression must both read back by id.
 */
using System.Data.SqlServerCe;
using CALVERA.Config;
using CALVERA.Data.Units;
using CALVERA.Model.Units;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class UnitTests : DatabaseTest
    {
        [Fact]
        public void SavedUnitIsFoundReloadedAndDeleted()
        {
            var unit = new Unit { Name = NewName() };
            UnitService.SaveUnit(unit);

            Assert.Contains(unit, UnitService.ListAllUnit());
            Assert.Equal(unit.Name, UnitService.GetUnitById(unit.UniqueId).Name);

            UnitService.ReloadUnit(unit);
            // After ReloadUnit, the list no longer contains the object that was saved, so callers
            // must use the reloaded instance.
            Assert.DoesNotContain(unit, UnitService.ListAllUnit());

            UnitService.DeleteUnit(unit);
            // Deleting returns null from the id lookup and removes the id from the list.
            Assert.Null(UnitService.GetUnitById(unit.UniqueId));
            Assert.DoesNotContain(UnitService.ListAllUnit(), u => u.UniqueId == unit.UniqueId);
        }

        [Fact]
        public void XmlIsStoredCompressedOrPlainAndBothReadBack()
        {
            var compressed = new Unit { Name = NewName() };
            var plain = new Unit { Name = NewName() };
            // Compression is switched on only for the first save and reset in finally, so the
            // second unit is saved plain.
            CALVERAConfig.UseDbCompression = true;
            try
            {
                UnitService.SaveUnit(compressed);
            }
            finally
            {
                CALVERAConfig.UseDbCompression = false;
            }
            UnitService.SaveUnit(plain);

            // For the compressed unit, Data doesn't begin with the XML tag and the flag is true.
            // The plain unit gives the opposite pair.
            Assert.Equal((false, true), StoredRow(compressed.UniqueId));
            Assert.Equal((true, false), StoredRow(plain.UniqueId));
            Assert.Equal(compressed.Name, UnitService.GetUnitById(compressed.UniqueId).Name);
            Assert.Equal(plain.Name, UnitService.GetUnitById(plain.UniqueId).Name);
        }

        /// <summary>
        /// Whether the stored Data is plain XML, and the row's Compressed flag.
        /// </summary>
        private static (bool, bool) StoredRow(string uniqueId)
        {
            // StoredRow reads the row directly rather than through the repository. Read assumes a
            // row exists, so an unknown id makes GetString throw.
            var connection = new SqlCeConnection(CALVERAConfig.SqlCeConnectionString);
            connection.Open();
            SqlCeCommand command = connection.CreateCommand();
            command.CommandText = "SELECT Data, Compressed FROM Units WHERE ID=@id";
            command.Parameters.Add(new SqlCeParameter("@id", uniqueId));
            SqlCeDataReader reader = command.ExecuteReader();
            reader.Read();
            // A compressed payload won't begin with the literal <Unit> tag, which is what
            // separates the two storage forms here.
            var row = (reader.GetString(0).StartsWith("<Unit>"), reader.GetBoolean(1));
            connection.Close();
            return row;
        }
    }
}
