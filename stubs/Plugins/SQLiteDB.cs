// Stand-in for the SQLite plugin's database handle, handing on to Microsoft.Data.Sqlite.
using Microsoft.Data.Sqlite;

public class SQLiteDB
{
	private SqliteConnection connection_;

	// The open connection, for SQLiteQuery.
	internal SqliteConnection Connection
	{
		get { return connection_; }
	}

	/// <summary>
	/// Opens the database file, creating it when missing.
	/// </summary>
	public void Open(string filename)
	{
		SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
		builder.DataSource = filename;
		builder.Mode = SqliteOpenMode.ReadWriteCreate;
		// Without pooling, Close releases the file.
		builder.Pooling = false;

		connection_ = new SqliteConnection(builder.ToString());
		connection_.Open();
	}

	public void Close()
	{
		if (connection_ != null)
		{
			connection_.Close();
			connection_.Dispose();
			connection_ = null;
		}
	}
}
