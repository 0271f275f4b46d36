using System.IO;
using Xunit;

public class SaveStoreTests : HostTest
{
	[Fact]
	public void SaveRowIsWrittenUpdatedAndReadBackInColumnOrder()
	{
		var db = new dbAccess();
		db.openDatabase();
		db.createTable(db.tableSavesName, db.tableSavesFields, db.tableSavesTypes);
		db.createTable(db.tableDiffName, db.tableDiffFields, db.tableDiffTypes);
		db.insertRow(db.tableSavesName, db.tableSavesFields, new[] { "null", "3", "0", "1", db.getDateTime(), "0", "0", "0",
			"15", "6", "10", "5", "0", "0", "0", "0", "0", "0", "0", "0", "0", "100", "100", "100", "100", "1", "5" });
		db.updateSaves(5, 2, 3, 1200, 4, 2, 20, 8, 12, 6, 1, 0, 2, 0, 10, 0, 5, 0, 12.5f, 87.5f, 40f, 150f, 120f, 7, 1);
		var row = db.selectAllFrom(db.tableSavesName);
		Assert.True(row.Read());
		Assert.Equal(5, (int) row.GetValue(1));
		Assert.Equal(2, (int) row.GetValue(2));
		Assert.Equal(3, (int) row.GetValue(3));
		Assert.Equal(1200, (int) row.GetValue(5));
		Assert.Equal(12.5f, row.GetFloat(20));
		Assert.Equal(87.5f, row.GetFloat(21));
		Assert.Equal(120f, row.GetFloat(24));
		Assert.Equal(7, (int) row.GetValue(25));
		Assert.Equal(1, (int) row.GetValue(26));
		Assert.False(row.Read());
		db.closeDatabase();
		Assert.Single(Directory.GetFiles(dataPath, "*.db"));
	}
}
