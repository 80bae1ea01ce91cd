// Stand-in for the SQLite plugin's prepared statement, handing on to Microsoft.Data.Sqlite.
using System.Text;
using Microsoft.Data.Sqlite;

public class SQLiteQuery
{
	private SqliteCommand command_;
	private SqliteDataReader reader_;
	private int bindCount_;

	/// <summary>
	/// Each '?' of the statement is a parameter, filled in order by the Bind calls.
	/// </summary>
	public SQLiteQuery(SQLiteDB db, string query)
	{
		command_ = db.Connection.CreateCommand();
		command_.CommandText = NameParameters(query);
		bindCount_ = 0;
	}

	public void Bind(int value)
	{
		AddParameter(value);
	}

	public void Bind(string value)
	{
		AddParameter(value);
	}

	/// <summary>
	/// Runs the statement on the first call. True while there is a row to read.
	/// </summary>
	public bool Step()
	{
		if (reader_ == null)
			reader_ = command_.ExecuteReader();

		return reader_.Read();
	}

	// A NULL column reads as 0.
	public int GetInteger(string column)
	{
		int ordinal = reader_.GetOrdinal(column);
		if (reader_.IsDBNull(ordinal))
			return 0;
		return reader_.GetInt32(ordinal);
	}

	// A NULL column reads as null.
	public string GetString(string column)
	{
		int ordinal = reader_.GetOrdinal(column);
		if (reader_.IsDBNull(ordinal))
			return null;
		return reader_.GetString(ordinal);
	}

	public void Release()
	{
		if (reader_ != null)
		{
			reader_.Dispose();
			reader_ = null;
		}
		if (command_ != null)
		{
			command_.Dispose();
			command_ = null;
		}
	}

	private void AddParameter(object value)
	{
		bindCount_++;
		command_.Parameters.AddWithValue("@p" + bindCount_, value ?? (object)System.DBNull.Value);
	}

	// Turns each '?' outside quotes and brackets into @p1, @p2... in order.
	private static string NameParameters(string query)
	{
		StringBuilder sb = new StringBuilder(query.Length + 8);
		int count = 0;
		char quote = '\0';
		for (int i = 0; i < query.Length; i++)
		{
			char c = query[i];
			if (quote != '\0')
			{
				if (c == quote)
					quote = '\0';
				sb.Append(c);
			}
			else if (c == '\'' || c == '"')
			{
				quote = c;
				sb.Append(c);
			}
			else if (c == '[')
			{
				quote = ']';
				sb.Append(c);
			}
			else if (c == '?')
			{
				count++;
				sb.Append("@p").Append(count);
			}
			else
			{
				sb.Append(c);
			}
		}
		return sb.ToString();
	}
}
