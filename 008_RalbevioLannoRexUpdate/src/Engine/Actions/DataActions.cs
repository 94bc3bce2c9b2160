/*
 * Database steps of an update, in two families that pass connections and transactions to each
 * other through context.SharedProperties. In the provider-neutral family, BeginTransactionAction
 * opens a connection and stores its DbTransaction under TransactionKey. TransactedQueryAction,
 * TransactedStoredProcedureAction and CommitTransactionAction read it back under the same key. In
 * the SQL Server family, SqlDbOpenConnectionAction opens a SqlConnection under SharedPropertyName,
 * a SqlTransaction may be begun under a second name, and later actions find either object through
 * SqlDbAction.GetConnection. Only the opening actions close connections, in their RollbackExecute
 * and Cleanup. DataUtility reads connection settings, builds commands and converts values between
 * shared properties and the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Opens a database connection (any ADO.NET provider) and begins a transaction, kept in the
	/// shared property TransactionKey for the transacted actions; rollback rolls it back.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "BeginTransactionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "BeginTransactionActionPaletteItem")]
	public class BeginTransactionAction : UpdateAction
	{
		/// <summary>
		/// Owned by this action from Execute until RollbackExecute or Cleanup disposes it. The
		/// transaction lives on this connection.
		/// </summary>
		private DbConnection mConnection;
		private DbTransaction mTransaction;

		public BeginTransactionAction()
		{
			ConfigFileFolder = new TargetFolderInfo();
			IsolationLevel = IsolationLevel.ReadCommitted;
		}

		public TargetFolderInfo ConfigFileFolder { get; set; }

		public string ConfigFileName { get; set; }

		public DataConnectionSource ConnectionStringSource { get; set; }

		public string ConnectionStringValue { get; set; }

		public DataConnectionSource DataProviderSource { get; set; }

		public string DataProviderValue { get; set; }

		public IsolationLevel IsolationLevel { get; set; }

		public string TransactionKey { get; set; }

		public override void Execute(UpdateContext context)
		{
			// The provider name is read first, from the same folder and file as the connection
			// string but through its own source setting. An empty result falls back to the
			// SqlClient factory.
			string provider = DataUtility.GetSetting(context, ConfigFileFolder, ConfigFileName, DataProviderSource, DataProviderValue, true);
			mConnection = DbProviderFactories.GetFactory(string.IsNullOrEmpty(provider) ? "System.Data.SqlClient" : provider).CreateConnection();
			mConnection.ConnectionString = DataUtility.GetSetting(context, ConfigFileFolder, ConfigFileName, ConnectionStringSource, ConnectionStringValue, false);
			mConnection.Open();
			mTransaction = mConnection.BeginTransaction(IsolationLevel);
			// Publishing the transaction under TransactionKey is what lets the transacted actions
			// find it. It is stored only after the connection has opened and the transaction has
			// begun, so a failure earlier leaves the key unset.
			context.SharedProperties[TransactionKey] = mTransaction;
			ActionUtility.Log(context, "Began transaction {0} on {1}", TransactionKey, mConnection.Database);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			// SqlClient clears a transaction's Connection after a commit, so a transaction already
			// committed by CommitTransactionAction is not rolled back again. Either way the
			// connection is then disposed.
			if ((mTransaction != null) && (mTransaction.Connection != null))
				mTransaction.Rollback();
			Cleanup(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			// Clearing both fields makes a second call do nothing, as when RollbackExecute has
			// already run Cleanup.
			if (mConnection != null)
				mConnection.Dispose();
			mConnection = null;
			mTransaction = null;
		}
	}

	/// <summary>
	/// The base of the actions that work in the transaction a BeginTransactionAction began.
	/// </summary>
	public abstract class TransactedDataAction : UpdateAction
	{
		public string TransactionKey { get; set; }

		protected DbTransaction GetTransaction(UpdateContext context)
		{
			// The as-cast gives null when the property holds null or something other than a
			// DbTransaction. Either case is reported with the key's name.
			DbTransaction transaction = context.SharedProperties[TransactionKey] as DbTransaction;
			if (transaction == null)
				throw new InvalidOperationException("No transaction was begun under the key " + TransactionKey + ".");
			return transaction;
		}

		/// <summary>
		/// Work done in the shared transaction is undone when BeginTransactionAction rolls that
		/// transaction back, so these actions keep no state of their own to reverse.
		/// </summary>
		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "CommitTransactionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "CommitTransactionActionPaletteItem")]
	public class CommitTransactionAction : TransactedDataAction
	{
		public override void Execute(UpdateContext context)
		{
			// After the commit, BeginTransactionAction still owns the connection and disposes it
			// in its Cleanup.
			GetTransaction(context).Commit();
			ActionUtility.Log(context, "Committed transaction {0}", TransactionKey);
		}
	}

	/// <summary>
	/// Runs a query in the transaction; with UseOutputPropertyName its first value goes into a shared
	/// property.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "TransactedQueryActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "TransactedQueryActionPaletteItem")]
	public class TransactedQueryAction : TransactedDataAction
	{
		public TransactedQueryAction()
		{
			Timeout = 30;
		}

		public string OutputPropertyName { get; set; }

		public string QueryText { get; set; }

		public int Timeout { get; set; }

		/// <summary>Whether QueryText names a file (the build reads the file into QueryText).</summary>
		public bool UseFile { get; set; }

		public bool UseOutputPropertyName { get; set; }

		public override void Execute(UpdateContext context)
		{
			// With UseOutputPropertyName off, null is passed whatever OutputPropertyName holds.
			// DataUtility.Execute then runs the text as a non-query and only logs the row count.
			using (DbCommand command = DataUtility.CreateCommand(GetTransaction(context), QueryText, Timeout))
				DataUtility.Execute(context, command, UseOutputPropertyName ? OutputPropertyName : null);
		}
	}

	/// <summary>
	/// Calls a stored procedure in the transaction, storing output parameters (and with
	/// UseOutputPropertyName its first value) in shared properties.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "TransactedStoredProcedureActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "TransactedStoredProcedureActionPaletteItem")]
	public class TransactedStoredProcedureAction : TransactedDataAction
	{
		public TransactedStoredProcedureAction()
		{
			Parameters = new List<DbParameterInfo>();
			Timeout = 30;
		}

		public string OutputPropertyName { get; set; }

		public List<DbParameterInfo> Parameters { get; set; }

		public string StoredProcedureName { get; set; }

		public int Timeout { get; set; }

		public bool UseOutputPropertyName { get; set; }

		public override void Execute(UpdateContext context)
		{
			using (DbCommand command = DataUtility.CreateCommand(GetTransaction(context), StoredProcedureName, Timeout))
			{
				// Set after CreateCommand so that StoredProcedureName is taken as a procedure name
				// rather than as SQL text.
				command.CommandType = CommandType.StoredProcedure;
				List<KeyValuePair<DbParameter, string>> outputs = new List<KeyValuePair<DbParameter, string>>();
				foreach (DbParameterInfo info in Parameters)
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = info.Name;
					parameter.DbType = info.Type;
					parameter.Direction = info.Direction;
					// A Size of 0 or less leaves the parameter's size unset.
					if (info.Size > 0)
						parameter.Size = info.Size;
					// Every parameter gets a value, output-only ones too. IsNull gives DBNull.
					// Otherwise ValueText is expanded, null becomes empty text, and ToDbValue
					// parses it for the type, so an Int32 parameter with an empty ValueText throws
					// FormatException.
					parameter.Value = info.IsNull ? DBNull.Value : DataUtility.ToDbValue(context.ExpandSharedProperties(info.ValueText) ?? string.Empty, info.Type);
					command.Parameters.Add(parameter);
					// Input parameters are never read back. Output, InputOutput and ReturnValue
					// parameters are read back only when they name a property.
					if ((info.Direction != ParameterDirection.Input) && !string.IsNullOrEmpty(info.OutputPropertyName))
						outputs.Add(new KeyValuePair<DbParameter, string>(parameter, info.OutputPropertyName));
				}
				DataUtility.Execute(context, command, UseOutputPropertyName ? OutputPropertyName : null);
				// Output values are read only after the command has run, because the provider
				// fills them in then. Each goes through ToPropertyValue, so an int 7 is stored as
				// 7m.
				foreach (KeyValuePair<DbParameter, string> output in outputs)
					ActionUtility.SetProperty(context, output.Value, DataUtility.ToPropertyValue(output.Key.Value));
			}
		}
	}

	/// <summary>
	/// The base of the SQL Server actions that work on the connection or transaction kept in the
	/// shared property SharedPropertyName.
	/// </summary>
	public abstract class SqlDbAction : UpdateAction
	{
		/// <summary>
		/// The base allows a connection and no transaction. SqlDbOpenConnectionAction and
		/// SqlDbCommitTransactionAction clear AllowConnection, and SqlDbCommitTransactionAction and
		/// SqlDbRunQueryAction set AllowTransaction.
		/// </summary>
		public virtual bool AllowConnection
		{
			get { return true; }
		}

		public virtual bool AllowTransaction
		{
			get { return false; }
		}

		public string SharedPropertyName { get; set; }

		protected SqlConnection GetConnection(UpdateContext context)
		{
			// The property may hold a SqlTransaction, whose Connection is used, or the
			// SqlConnection itself, so one name can point at either. Anything else throws,
			// including a committed SqlTransaction, whose Connection is null.
			object value = context.SharedProperties[SharedPropertyName];
			SqlTransaction transaction = value as SqlTransaction;
			SqlConnection connection = (transaction != null) ? transaction.Connection : value as SqlConnection;
			if (connection == null)
				throw new InvalidOperationException("The shared property " + SharedPropertyName + " holds no open connection or transaction.");
			return connection;
		}

		protected SqlTransaction GetTransaction(UpdateContext context)
		{
			// Null when the property holds a plain connection, so commands built with it run
			// outside any transaction.
			return context.SharedProperties[SharedPropertyName] as SqlTransaction;
		}

		public override void RollbackExecute(UpdateContext context)
		{
		}
	}

	/// <summary>
	/// Opens a SQL Server connection into the shared property SharedPropertyName, optionally putting
	/// the database in single-user mode; rollback and cleanup close it.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SqlDbOpenConnectionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SqlDbOpenConnectionActionPaletteItem")]
	public class SqlDbOpenConnectionAction : SqlDbAction
	{
		private SqlConnection mConnection;
		/// <summary>
		/// Set only after SINGLE_USER has succeeded, so Cleanup switches back to MULTI_USER only
		/// when this action changed the mode.
		/// </summary>
		private bool mSingleUser;

		public SqlDbOpenConnectionAction()
		{
			ConfigFileFolder = new TargetFolderInfo();
			// Timeout.Infinite is -1, which the SQL in Execute turns into a statement with no
			// ROLLBACK clause.
			SingleUserTimeout = System.Threading.Timeout.Infinite;
		}

		public override bool AllowConnection
		{
			get { return false; }
		}

		public TargetFolderInfo ConfigFileFolder { get; set; }

		public string ConfigFileName { get; set; }

		public DataConnectionSource ConnectionStringSource { get; set; }

		public string ConnectionStringValue { get; set; }

		public bool EnsureSingleUser { get; set; }

		/// <summary>Seconds to wait before rolling back other users' work; Timeout.Infinite waits for them.</summary>
		public int SingleUserTimeout { get; set; }

		public override void Execute(UpdateContext context)
		{
			// This family has no provider choice: the connection string is always opened with
			// SqlClient.
			mConnection = new SqlConnection(DataUtility.GetSetting(context, ConfigFileFolder, ConfigFileName, ConnectionStringSource, ConnectionStringValue, false));
			mConnection.Open();
			// ALTER DATABASE takes no variable for the database name, so the statement is built as
			// text around QUOTENAME(DB_NAME()) and run with EXEC. @wait picks the clause: below 0
			// adds none, so the statement waits for other users; 0 adds WITH ROLLBACK IMMEDIATE;
			// 15 gives SET SINGLE_USER WITH ROLLBACK AFTER 15 SECONDS.
			if (EnsureSingleUser)
				using (SqlCommand command = new SqlCommand("DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(DB_NAME()) + N' SET SINGLE_USER'"
					+ " + CASE WHEN @wait < 0 THEN N'' WHEN @wait = 0 THEN N' WITH ROLLBACK IMMEDIATE' ELSE N' WITH ROLLBACK AFTER ' + CAST(@wait AS nvarchar(10)) + N' SECONDS' END; EXEC (@sql);", mConnection))
				{
					command.Parameters.AddWithValue("@wait", SingleUserTimeout);
					// 0 lifts the client-side timeout, since the statement may wait indefinitely
					// for other sessions.
					command.CommandTimeout = 0;
					command.ExecuteNonQuery();
					mSingleUser = true;
				}
			// The connection object itself is published, so SqlDbCloseConnectionAction may close
			// this same object before Cleanup runs.
			context.SharedProperties[SharedPropertyName] = mConnection;
			ActionUtility.Log(context, "Opened a connection to {0} as {1}", mConnection.Database, SharedPropertyName);
		}

		public override void RollbackExecute(UpdateContext context)
		{
			Cleanup(context);
		}

		public override void Cleanup(UpdateContext context)
		{
			if (mConnection == null)
				return;
			// The State check skips the MULTI_USER reset when the connection has already been
			// closed, as after SqlDbCloseConnectionAction.
			if (mSingleUser && (mConnection.State == ConnectionState.Open))
				using (SqlCommand command = new SqlCommand("DECLARE @sql nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(DB_NAME()) + N' SET MULTI_USER'; EXEC (@sql);", mConnection))
					command.ExecuteNonQuery();
			mConnection.Dispose();
			mConnection = null;
			mSingleUser = false;
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "SqlDbCloseConnectionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SqlDbCloseConnectionActionPaletteItem")]
	public class SqlDbCloseConnectionAction : SqlDbAction
	{
		public override void Execute(UpdateContext context)
		{
			// When the property holds a transaction, the connection under it is closed. The
			// SqlDbOpenConnectionAction that opened it still disposes it in its Cleanup.
			GetConnection(context).Close();
		}
	}

	/// <summary>
	/// Begins a transaction on the connection, kept in the shared property TransactionPropertyName;
	/// rollback rolls it back unless it was committed.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SqlDbBeginTransactionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SqlDbBeginTransactionActionPaletteItem")]
	public class SqlDbBeginTransactionAction : SqlDbAction
	{
		private SqlTransaction mTransaction;

		public SqlDbBeginTransactionAction()
		{
			IsolationLevel = IsolationLevel.ReadCommitted;
		}

		public IsolationLevel IsolationLevel { get; set; }

		public string TransactionPropertyName { get; set; }

		public override void Execute(UpdateContext context)
		{
			// The transaction is stored under TransactionPropertyName, not SharedPropertyName.
			// Later actions point their SharedPropertyName at that name to run inside it, and
			// GetConnection still reaches the connection through it.
			mTransaction = GetConnection(context).BeginTransaction(IsolationLevel);
			context.SharedProperties[TransactionPropertyName] = mTransaction;
		}

		public override void RollbackExecute(UpdateContext context)
		{
			// A transaction committed by SqlDbCommitTransactionAction has a null Connection in
			// SqlClient and is left alone. Clearing the field makes a repeated rollback do
			// nothing.
			if ((mTransaction != null) && (mTransaction.Connection != null))
				mTransaction.Rollback();
			mTransaction = null;
		}
	}

	[ActionBuilder(DesignTypes.Prefix + "SqlDbCommitTransactionActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SqlDbCommitTransactionActionPaletteItem")]
	public class SqlDbCommitTransactionAction : SqlDbAction
	{
		public override bool AllowConnection
		{
			get { return false; }
		}

		public override bool AllowTransaction
		{
			get { return true; }
		}

		public override void Execute(UpdateContext context)
		{
			// GetTransaction returns null for a plain connection as well as for any other value,
			// and both are reported here.
			SqlTransaction transaction = GetTransaction(context);
			if (transaction == null)
				throw new InvalidOperationException("The shared property " + SharedPropertyName + " holds no transaction.");
			transaction.Commit();
		}
	}

	/// <summary>
	/// Runs SQL batches (separated by GO lines) on the connection or in the transaction.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SqlDbRunQueryActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SqlDbRunQueryActionPaletteItem")]
	public class SqlDbRunQueryAction : SqlDbAction
	{
		public SqlDbRunQueryAction()
		{
			Timeout = 30;
		}

		public override bool AllowTransaction
		{
			get { return true; }
		}

		public string QueryText { get; set; }

		public int Timeout { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Splits on lines that hold only GO, in any letter case and with surrounding
			// whitespace, so a script with one GO line between a CREATE and an INSERT runs as two
			// commands. A null QueryText yields no batch, and blank pieces, such as the one after
			// a final GO, are skipped.
			foreach (string batch in Regex.Split(QueryText ?? string.Empty, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
				if (batch.Trim().Length > 0)
					using (SqlCommand command = new SqlCommand(batch, GetConnection(context), GetTransaction(context)))
					{
						// Timeout is in seconds and applies to each batch separately. The
						// connection and transaction are looked up again for every batch.
						command.CommandTimeout = Timeout;
						command.ExecuteNonQuery();
					}
		}
	}

	/// <summary>
	/// Backs the connection's database up to a file on the server.
	/// </summary>
	[ActionBuilder(DesignTypes.Prefix + "SqlDbBackupDatabaseActionBuilder"), ActionPaletteItem(DesignTypes.Prefix + "SqlDbBackupDatabaseActionPaletteItem")]
	public class SqlDbBackupDatabaseAction : SqlDbAction
	{
		public string BackupDevice { get; set; }

		public override void Execute(UpdateContext context)
		{
			// Backs up the database the connection is currently using. The path is passed as a
			// parameter after shared-property expansion and is read by the server, so it names a
			// file as the server sees it. No transaction is attached.
			using (SqlCommand command = new SqlCommand("DECLARE @db sysname = DB_NAME(); BACKUP DATABASE @db TO DISK = @path;", GetConnection(context)))
			{
				command.Parameters.AddWithValue("@path", context.ExpandSharedProperties(BackupDevice));
				// 0 removes the client-side timeout, since a backup may run long.
				command.CommandTimeout = 0;
				command.ExecuteNonQuery();
			}
		}
	}

	/// <summary>
	/// Helpers shared by the data actions above. They never keep state between calls.
	/// </summary>
	internal static class DataUtility
	{
		/// <summary>
		/// A connection string (or provider name) from its source: the value itself, or the entry
		/// the value names in the connectionStrings or appSettings section of a configuration file.
		/// </summary>
		internal static string GetSetting(UpdateContext context, TargetFolderInfo folder, string fileName, DataConnectionSource source, string value, bool providerName)
		{
			// Shared-property expansion applies in every mode, so a Direct connection string can
			// be assembled from properties.
			value = context.ExpandSharedProperties(value);
			if (source == DataConnectionSource.Direct)
				return value;
			XmlDocument config = new XmlDocument();
			// The other sources read fileName, itself expanded, in the target folder as XML. A
			// missing file or bad XML throws from Load.
			config.Load(Path.Combine(folder.GetPath(context), context.ExpandSharedProperties(fileName)));
			bool connectionStrings = (source == DataConnectionSource.ConnectionStringConfigSection);
			// connectionStrings entries match on name and return providerName or connectionString.
			// appSettings entries match on key and always return value, so the providerName flag
			// has no effect there. The first match wins, and no match throws. A missing attribute
			// gives empty text, which BeginTransactionAction turns into SqlClient.
			foreach (XmlElement entry in config.SelectNodes(connectionStrings ? "/configuration/connectionStrings/add" : "/configuration/appSettings/add"))
				if (entry.GetAttribute(connectionStrings ? "name" : "key") == value)
					return entry.GetAttribute(connectionStrings ? (providerName ? "providerName" : "connectionString") : "value");
			throw new InvalidOperationException("The configuration file has no entry " + value + ".");
		}

		internal static DbCommand CreateCommand(DbTransaction transaction, string text, int timeout)
		{
			// Created on the transaction's own connection and enlisted in the transaction. The
			// caller owns and disposes the command.
			DbCommand command = transaction.Connection.CreateCommand();
			command.Transaction = transaction;
			command.CommandText = text;
			command.CommandTimeout = timeout;
			return command;
		}

		/// <summary>
		/// Runs the command; with a property name its first value is stored there.
		/// </summary>
		internal static void Execute(UpdateContext context, DbCommand command, string propertyName)
		{
			// Without a property name, only the row count is logged. With one, ExecuteScalar's
			// first column of the first row is stored, so further rows and columns are ignored and
			// an empty result stores empty text.
			if (string.IsNullOrEmpty(propertyName))
				ActionUtility.Log(context, "{0} row(s) affected", command.ExecuteNonQuery());
			else
				ActionUtility.SetProperty(context, propertyName, ToPropertyValue(command.ExecuteScalar()));
		}

		/// <summary>
		/// A database value as a shared property value: a number as decimal, anything else as text.
		/// </summary>
		internal static object ToPropertyValue(object value)
		{
			// Null, which comes from an empty result, and DBNull both become empty text.
			if ((value == null) || (value == DBNull.Value))
				return string.Empty;
			TypeCode code = Convert.GetTypeCode(value);
			// The TypeCode range SByte to Decimal covers every integer type, Single, Double and
			// Decimal, so a long 12 becomes 12m. Boolean, Char and DateTime fall outside it and
			// become invariant text, such as True for a bit column. A Double outside the decimal
			// range throws OverflowException.
			if ((code >= TypeCode.SByte) && (code <= TypeCode.Decimal))
				return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		internal static object ToDbValue(string text, DbType type)
		{
			// Text is parsed with the invariant culture, so 3.5 reads as three and a half for a
			// Decimal parameter on any machine. Text that does not fit the type throws
			// FormatException or OverflowException. Types not listed, such as String, get the text
			// unchanged.
			switch (type)
			{
				case DbType.Boolean: return bool.Parse(text);
				case DbType.Byte: return byte.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Int16: return short.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Int32: return int.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Int64: return long.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Single: return float.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Double: return double.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Currency:
				case DbType.Decimal: return decimal.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Date:
				case DbType.DateTime:
				case DbType.DateTime2: return DateTime.Parse(text, CultureInfo.InvariantCulture);
				case DbType.Guid: return new Guid(text);
				default: return text;
			}
		}
	}
}
