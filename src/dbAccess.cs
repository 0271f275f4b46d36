using UnityEngine;
using System;
using System.Data;
using System.Globalization;
using Mono.Data.Sqlite;

/// <summary>
/// Database manager to create, remove, select, update and insert new rows/tables.
/// </summary>
public class dbAccess 
{
	/// <summary>
	/// The connection string.
	/// </summary>
	protected string connectionString;

	/// <summary>
	/// The db conn.
	/// </summary>
	protected IDbConnection dbConn;

	/// <summary>
	/// The db command.
	/// </summary>
	protected IDbCommand dbCommand;

	/// <summary>
	/// The db reader.
	/// </summary>
	protected IDataReader dbReader;

	/// <summary>
	/// Database name.
	/// </summary>
	protected String databaseName = "everland.db";

	// Tables:

	/// <summary>
	/// The name of the saves table
	/// </summary>
	public String tableSavesName = "saves";

	/// <summary>
	/// Fields used by saves table.
	/// </summary>
	public String[] tableSavesFields = {"id", "scene", "checkpoint", "difficulty", "date",
		"experience", "skillpoints", "magicpoints", "strength", "defense", "dexterity", "faith",
		"piromancy", "necromancy", "holy", "lightning", "piromancydamage", "necromancydamage", "holydamage", "lightningdamage",
		"holyprotection", "health", "mana", "maxhealth", "maxmana", "playerlevel", "continues"};

	/// <summary>
	/// Types of each field used by saves table.
	/// </summary>
	public String[] tableSavesTypes = { "INTEGER PRIMARY KEY", "INT", "INT", "INT", "DATETIME",
		"INT", "INT", "INT", "INT", "INT", "INT", "INT",
		"INT", "INT", "INT", "INT", "INT", "INT", "INT", "INT",
		"FLOAT", "FLOAT", "FLOAT", "FLOAT", "FLOAT", "INT", "INT"};

	/// <summary>
	/// The name of the diff.
	/// </summary>
	public String tableDiffName = "diff";

	/// <summary>
	/// The diff's fields.
	/// </summary>
	public String[] tableDiffFields = { "completed" };

	/// <summary>
	/// The diff's types.
	/// </summary>
	public String[] tableDiffTypes = { "INT PRIMARY KEY" };

	/// <summary>
	/// Opens nothing. openDatabase must run before any query, and closeDatabase after.
	/// </summary>
	public dbAccess() {}

	/// <summary>
	/// Gets the date time.
	/// </summary>
	/// <returns>The date time.</returns>
	public string getDateTime()
	{
		// Returns an already quoted SQL literal. Parts are not zero-padded, so month 3 is written
		// as 3.
		return "'"+System.DateTime.Now.Year+"-"+
				   System.DateTime.Now.Month+"-"+
				   System.DateTime.Now.Day+" "+
				   System.DateTime.Now.Hour+":"+
				   System.DateTime.Now.Minute+":"+
				   System.DateTime.Now.Second+"'"; 
	}

	/// <summary>
	/// Opens the database.
	/// </summary>
	public void openDatabase()
	{
		// Open connection to the database.
		connectionString = "URI=file:" + Application.persistentDataPath + "/" + databaseName;
		
		// SQLite creates the file under persistentDataPath if it does not exist.
		dbConn = new SqliteConnection(connectionString);
		dbConn.Open();
	}

	/// <summary>
	/// Closes the database.
	/// </summary>
	public void closeDatabase()
	{
		// Clean reader, command and connection.
		if (dbReader != null)
			dbReader.Close();
		dbReader = null;
		if (dbCommand != null)
			dbCommand.Dispose();
		dbCommand = null;
		// The reader is closed before the command, and the command before the connection. A second
		// call throws because dbConn is already null.
		dbConn.Close();
		dbConn = null;
	}

	/// <summary>
	/// Execute a SQL query.
	/// </summary>
	/// <param name='query'>
	/// SQL query.
	/// </param>
	/// <returns>
	/// A IDataReader interface.
	/// </returns>
	public IDataReader execQuery(String query)
	{
		// Each call closes the previous dbReader and dbCommand before replacing them, so
		// closeDatabase only has the most recent pair left to close.
		if (dbReader != null)
			dbReader.Close();
		if (dbCommand != null)
			dbCommand.Dispose();
		dbCommand = dbConn.CreateCommand();
		dbCommand.CommandText = query;
		dbReader = dbCommand.ExecuteReader();	
		
		return dbReader;
	}

	/// <summary>
	/// Creates the table.
	/// </summary>
	/// <returns>The table.</returns>
	/// <param name="fieldName">Field name.</param>
	/// <param name="fieldType">Field type.</param>
	public IDataReader createTable(String tableName, String[] fieldName, String[] fieldType)
	{
		// fieldName and fieldType must be the same length, with at least one entry. For example,
		// the diff table gives "CREATE TABLE diff(completed INT PRIMARY KEY)".
		int i, totalFields = fieldName.Length;
		String query = "CREATE TABLE " + tableName + 
					   "(" + fieldName[0] + " " + fieldType[0];

		for( i = 1; i < totalFields; i++)
		{
			query += ", " + fieldName[i] + " " + fieldType[i];
		}
		query += ")";

		return execQuery( query );
	}

	/// <summary>
	/// Insert a row in a table.
	/// </summary>
	/// <returns>The row.</returns>
	/// <param name="tableName">Table name.</param>
	/// <param name="fieldName">Field names.</param>
	/// <param name="values">Values.</param>
	public IDataReader insertRow(String tableName, String[] fieldName, String[] values)
	{
		// values needs at least as many entries as fieldName. They go into the SQL verbatim, so
		// text must carry its own quotes, and "null" becomes SQL NULL.
		int i, totalFields = fieldName.Length;

		String InsertQuery = "INSERT INTO " + tableName + 
			                 " (" + fieldName[0];
		for( i = 1; i < totalFields; i++)
		{
			InsertQuery = InsertQuery + ", " + fieldName[i];
		}
		InsertQuery = InsertQuery + ") VALUES (" + values[0];
		for( i = 1; i < totalFields; i++)
		{
			InsertQuery = InsertQuery + ", "+ values[i];
		}
		InsertQuery += ")";
		
		return execQuery( InsertQuery );
	}

	/// <summary>
	/// Updates a row in a table.
	/// </summary>
	/// <returns>The row by identifier.</returns>
	/// <param name="tableName">Table name.</param>
	/// <param name="fieldToUpdate">Field name to update.</param>
	/// <param name="newValue">New field name value.</param>
	/// <param name="whereId">Where identifier.</param>
	public IDataReader updateRowById(String tableName, String fieldToUpdate, String newValue, int whereId)
	{
		// newValue goes into the SQL verbatim, so text needs its own quotes.
		return execQuery( "UPDATE "+tableName+
						  " SET "+fieldToUpdate+" = "+newValue+
						  " WHERE id = "+whereId );
	}

	/// <summary>
	/// Updates the saves.
	/// </summary>
	/// <returns>The saves.</returns>
	public IDataReader updateSaves( int scene, int checkpoint, int difficulty,
	                                int experience, int skillpoints, int magicpoints,
	                                int strength, int defense, int dexterity, int faith,
	                                int piromancy, int necromancy, int holy, int lightning,
	                                int piromancydamage, int necromancydamage, int holydamage, int lightningdamage,
	                                float holyprotection, float health, float mana, float maxHealth, float maxMana,
	                                int playerLevel, int continues)
	{
		// There is no WHERE clause, so every row in saves is updated. The saves table is meant to
		// hold one row. Numbers are sent quoted, and the INT and FLOAT column affinity stores them
		// as numbers.
		string consult =
			"UPDATE " + this.tableSavesName + " SET " +
			"scene = '" +scene+"', "+
			"checkpoint = '" +checkpoint+"', "+
			"difficulty = '" +difficulty+"', "+
			"date = " + getDateTime() + ", " + 
			"experience = '" +experience+"', "+
			"skillpoints = '" +skillpoints+"', "+
			"magicpoints = '" +magicpoints+"', "+
			"strength = '" +strength+"', "+
			"defense = '" +defense+"', "+
			"dexterity = '" +dexterity+"', "+
			"faith = '" +faith+"', "+
			"piromancy = '" +piromancy+"', "+
			"necromancy = '" +necromancy+"', "+
			"holy = '" +holy+"', "+
			"lightning = '" +lightning+"', "+
			"piromancydamage = '" +piromancydamage+"', "+
			"necromancydamage = '" +necromancydamage+"', "+
			"holydamage = '" +holydamage+"', "+
			"lightningdamage = '" +lightningdamage+"', "+
			"holyprotection = '" +holyprotection.ToString(CultureInfo.InvariantCulture)+"', "+
			"health = '" +health.ToString(CultureInfo.InvariantCulture)+"', "+
			"mana = '" +mana.ToString(CultureInfo.InvariantCulture)+"', "+
			"maxHealth = '"+maxHealth.ToString(CultureInfo.InvariantCulture)+"', "+
			"maxMana = '"+maxMana.ToString(CultureInfo.InvariantCulture)+"', "+
			"playerlevel = '" + playerLevel + "', " +
			"continues = '" + continues + "'";

		return this.execQuery( consult );
	}

	/// <summary>
	/// Deletes all rows in a table.
	/// </summary>
	/// <returns>The all rows.</returns>
	/// <param name="tableName">Table name.</param>
	public IDataReader deleteAllRows( string tableName )
	{
		return execQuery("DELETE FROM "+ tableName);
	}

	/// <summary>
	/// Drops the table.
	/// </summary>
	/// <returns>The table.</returns>
	/// <param name="tableName">Table name.</param>
	public IDataReader dropTable( string tableName )
	{
		return execQuery("DROP TABLE "+ tableName);
	}

	/// <summary>
	/// Select all field from a table.
	/// </summary>
	/// <param name="tableName">Table name.</param>
	public IDataReader selectAllFrom( string tableName )
	{
		// Columns come back in table definition order, which WhenLevelLoads reads by position.
		return execQuery("SELECT * FROM "+ tableName);
	}
}
