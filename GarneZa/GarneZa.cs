/*
 * Gives callers one set of data-access calls with two implementations: MsSql talks to SQL Server
 * through SqlClient, and Access opens a file through OLE DB. Each instance holds only connection
 * settings. Every call builds a fresh connection from those settings, opens it, runs one statement
 * and closes it, so calls need no set order and no connection is shared between them. Queries are
 * put together by joining the caller's table, field and where text into SQL. XInsert and XUpdate
 * instead pass values as typed parameters, picked from a type code per field. dbtype records which
 * of the two implementations an object is.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace GarneZa
{
	/// <summary>
	/// Base type that callers can hold without knowing the engine; each subclass overrides every
	/// abstract member with the same SQL text, differing only in provider classes and parameter
	/// types.
	/// </summary>
	public abstract class DBBase 
	{
		/// <summary>
		/// Runs a query and returns all of its result sets in a new DataSet; the subclasses let the
		/// adapter give the table its default name.
		/// </summary>
		public abstract DataSet Ds(string Sqlstring);
        /// <summary>
        /// Same as the one-argument form, but the first result table in the DataSet is named
        /// TableName, so callers can look it up by that name.
        /// </summary>
        public abstract DataSet Ds(string Sqlstring, string TableName);
        

        /// <summary>
        /// Set by each subclass constructor to its own DB.DatabaseType value, so a caller holding a
        /// DBBase can tell which engine it has; the setter lets it be overwritten.
        /// </summary>
        private DB.DatabaseType _dbtype;
        public DB.DatabaseType dbtype
        {
            get { return this._dbtype; }
            set { this._dbtype = value; }
        }

        //记录条数
        public abstract int RecordCount(string TableName, string WhereString);

        //取单一字段
        public abstract string RsoneField(string TableName, string FieldName, string WhereString);
        //选取一行记录，成数组返回
        public abstract string[] RsRowToArray(string TableName, string[] FieldArr, string WhereString);

        /// <summary>
        /// Returns rows startint to endint (1-based, ordered by primaryfield) or null when the
        /// range is empty; see the subclasses for how the query is built.
        /// </summary>
        public abstract DataSet DsStartEnd(string TableName, string[] fieldArr, string primaryfield, string whereString, int startint, int endint);


        //执行sql
        public abstract void Execute(string SqlString);
        //定义插入方法
        //0-文本 1-数字 2-长文本 3-日期
        public abstract void XInsert(string TableName, string[] FieldArray, int[] FieldDateTypeArray, string[] FieldDateArray);

        //定义修改方法
        //0-文本 1-数字 2-长文本 3-日期
        public abstract void XUpdate(string TableName, string[] FieldArray, int[] FieldDateTypeArray, string[] FieldDateArray, string WhereString);

	}

    //Sql数据库操作类
    public class MsSql : DBBase
    {
        #region 属性
        /// <summary>
        /// Connection settings; each is read again by Conn() on every call, so changing a property
        /// takes effect from the next operation onward.
        /// </summary>
        private string _ServerName;
        private string _DBName;
        private string _UserName;
        private string _UserPassword;
        public string ServerName
        {
            get
            { return this._ServerName; }
            set
            { this._ServerName = value; }
        }

        public string DBName
        {
            get
            { return this._DBName; }
            set
            { this._DBName = value; }
        }

        public string UserName
        {
            get
            { return this._UserName; }
            set
            { this._UserName = value; }
        }

        public string UserPassword
        {
            get
            { return this._UserPassword; }
            set
            { this._UserPassword = value; }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// Leaves all connection settings null; they must be set through the properties before any
        /// query is run.
        /// </summary>
        public MsSql()
        {
            this.dbtype = DB.DatabaseType.Mssql;
        }
        /// <summary>
        /// Stores the four settings used to build the connection string; nothing connects until a
        /// method is called.
        /// </summary>
        public MsSql(string ServerName, string DatabaseName, string UserName, string UserPassword)
        {
            this.dbtype = DB.DatabaseType.Mssql;
            this._ServerName = ServerName;
            this._DBName = DatabaseName;
            this._UserName = UserName;
            this._UserPassword = UserPassword;
        }
        #endregion

        #region 打开连接
        /// <summary>
        /// Returns a new, unopened connection; each caller opens and closes it itself, so no
        /// connection outlives a single method call.
        /// </summary>
        private SqlConnection Conn()
        {
            string connpath;
            SqlConnection conn;
            // Uses SQL Server login with user id and password; the values are placed into the
            // string as given.
            connpath = "Server=" + _ServerName
            + ";Database=" + _DBName
            + ";Uid=" + _UserName
            + ";Pwd=" + _UserPassword + ";";

            conn = new SqlConnection(connpath);

            return conn;
        }
        #endregion

        #region  方法实现
        /// <summary>
        /// Fill runs the query over the already opened connection and names the first table
        /// "Table"; the connection is closed right after, so the DataSet holds a disconnected copy.
        /// </summary>
        public override DataSet Ds(string SqlString)
        {
            DataSet ds = new DataSet();
            SqlConnection _conn1;
            _conn1 = this.Conn();
            _conn1.Open();
            SqlDataAdapter xda = new SqlDataAdapter(SqlString, _conn1);
            xda.Fill(ds);
            _conn1.Close();
            return ds;
        }

        /// <summary>
        /// Identical to Ds(string) apart from naming the first filled table TableName instead of
        /// the default.
        /// </summary>
        public override DataSet Ds(string SqlString, string TableName)
        {
            DataSet ds = new DataSet();
            SqlConnection _conn1;
            _conn1 = this.Conn();
            _conn1.Open();  
            SqlDataAdapter xda = new SqlDataAdapter(SqlString, _conn1);
            // With TableName "Users", later tables from a batch query are named "Users1", "Users2"
            // and so on by the adapter.
            xda.Fill(ds, TableName);
            _conn1.Close();
            return ds;
        }


        /// <summary>
        /// Counts rows in TableName; WhereString is appended as raw SQL without the word where, and
        /// must not be null because its Length is read.
        /// </summary>
        public override int RecordCount(string TableName, string WhereString)
        {
            string strsql = "select count(*) from " + TableName;
            // An empty WhereString leaves the query as "select count(*) from T", counting every
            // row.
            if (WhereString.Length > 0)
            {
                strsql = strsql + " where " + WhereString;
            }
            SqlConnection _conn1;
            _conn1 = this.Conn();
            SqlCommand cmd = new SqlCommand(strsql, _conn1);
            _conn1.Open();
            // ExecuteScalar returns the single count value, which Convert.ToInt32 turns into an
            // int.
            int returnValue = Convert.ToInt32(cmd.ExecuteScalar());
            _conn1.Close();
            return returnValue;
        }

        /// <summary>
        /// Returns the first column of the first matching row as text; if several rows match, the
        /// rest are ignored.
        /// </summary>
        public override string RsoneField(string TableName, string FieldName, string WhereString)
        {
            string strsql = "select " + FieldName + " from " + TableName;
            if (WhereString.Length > 0)
            {
                strsql = strsql + " where " + WhereString;
            }
            SqlConnection _conn1;
            _conn1 = this.Conn();
            SqlCommand cmd = new SqlCommand(strsql, _conn1);
            _conn1.Open();
            // When no row matches, ExecuteScalar gives null and a database NULL gives DBNull;
            // Convert.ToString turns both into an empty string, so callers cannot tell them apart.
            string returnValue = Convert.ToString(cmd.ExecuteScalar());
            _conn1.Close();
            return returnValue;
        }

        /// <summary>
        /// Runs any statement that returns no rows, such as a delete or DDL; the affected row count
        /// is discarded.
        /// </summary>
        public override void Execute(string SqlString)
        {
            SqlConnection _conn1;
            _conn1 = this.Conn();
            _conn1.Open();
            SqlCommand cmd = new SqlCommand(SqlString, _conn1);
            cmd.ExecuteNonQuery();
            _conn1.Close();
        }


        /// <summary>
        /// FieldArray, FieldDateTypeArray and FieldDateArray are parallel: entry n of each gives
        /// the column name, its type code and its value as text.
        /// </summary>
        public override void XInsert(string TableName, string[] FieldArray, int[] FieldDateTypeArray, string[] FieldDateArray)
        {
            bool blnInput;
            blnInput = true;
            int i = FieldArray.Length;//表字段个数
            int j = FieldDateTypeArray.Length;
            int k = FieldDateArray.Length;

            // The insert runs only if all three arrays have at least one entry and the same
            // length; otherwise the method returns without doing anything or reporting it.
            if (i >= 1 && j >= 1 && k >= 1)
            {
                if (i != j || j != k || i != k)
                {
                    blnInput = false;
                }
            }
            else
            {
                blnInput = false;
            }
            if (blnInput)
            {
                // Column list and values list are built side by side, each placeholder being "@"
                // plus the column name.
                string strsql1 = "insert into " + TableName + " (";
                string strsql2 = " values (";

                // The last field closes both lists with ")" instead of a comma; for {"name","age"}
                // this gives "insert into T (name,age)" and " values (@name,@age)".
                for (int l = 0; l < i; l++)
                {
                    if (l != (i - 1))
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + ",";
                        strsql2 = strsql2 + "@" + FieldArray[l].ToString() + ",";
                    }
                    else
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + ")";
                        strsql2 = strsql2 + "@" + FieldArray[l].ToString() + ")";
                    }
                }
                // The two halves are joined into one statement, for example "insert into T
                // (name,age) values (@name,@age)".
                strsql1 = strsql1 + strsql2;
                SqlConnection _conn1;
                _conn1 = this.Conn();
                _conn1.Open();
                SqlCommand Cmd = new SqlCommand(strsql1, _conn1);
                // Adds one typed parameter per field, in the same order as the placeholders; a
                // type code other than 0 to 3 matches no case and adds no parameter for that
                // field.
                for (int l = 0; l < i; l++)
                {
                    switch (FieldDateTypeArray[l])
                    {
                        case 0://文本
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.VarChar).Value = FieldDateArray[l].ToString();
                            break;
                        case 1://数字
                            // Convert.ToInt32 throws a FormatException if the text is not a whole
                            // number, before anything is sent, so nothing is inserted.
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.Int).Value = Convert.ToInt32(FieldDateArray[l].ToString());
                            break;
                        case 2://长文本
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.Text).Value = FieldDateArray[l].ToString();
                            break;
                        case 3://日期
                            // The date is passed as text and converted to a date by the provider
                            // when the command runs.
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.DateTime).Value = FieldDateArray[l].ToString();
                            break;
                    }
                }
                // Inserts one row; the returned row count is not used.
                Cmd.ExecuteNonQuery();
                _conn1.Close();
            }
        }

        /// <summary>
        /// Same array rules as XInsert: all three arrays must be non-empty and of equal length, or
        /// the method silently does nothing.
        /// </summary>
        public override void XUpdate(string TableName, string[] FieldArray, int[] FieldDateTypeArray, string[] FieldDateArray, string WhereString)
        {

            bool blnInput;
            blnInput = true;
            int i = FieldArray.Length;
            int j = FieldDateTypeArray.Length;
            int k = FieldDateArray.Length;

            if (i >= 1 && j >= 1 && k >= 1)
            {
                if (i != j || j != k || i != k)
                {
                    blnInput = false;
                }
            }
            else
            {
                blnInput = false;
            }
            if (blnInput)
            {
                // Builds "update T set a=@a,b=@b " with a comma between pairs and a trailing space
                // after the last, so "where" can follow directly.
                string strsql1 = "update " + TableName + " set ";
                for (int l = 0; l < i; l++)
                {
                    if (l != (i - 1))
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + "=@" + FieldArray[l].ToString() + ",";
                    }
                    else
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + "=@" + FieldArray[l].ToString() + " ";
                    }
                }
                // With an empty WhereString no where clause is added and the update applies to
                // every row of the table.
                if (WhereString.Length > 0)
                {
                    strsql1 = strsql1 + "where " + WhereString;
                }

                SqlConnection _conn1;
                _conn1 = this.Conn();
                _conn1.Open();
                SqlCommand Cmd = new SqlCommand(strsql1, _conn1);
                // Parameter types follow the same four codes as in XInsert; the names match the
                // placeholders built above.
                for (int l = 0; l < i; l++)
                {
                    switch (FieldDateTypeArray[l])
                    {
                        case 0://文本
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.VarChar).Value = FieldDateArray[l].ToString();
                            break;
                        case 1://数字
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.Int).Value = Convert.ToInt32(FieldDateArray[l].ToString());
                            break;
                        case 2://长文本
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.Text).Value = FieldDateArray[l].ToString();
                            break;
                        case 3://日期
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), SqlDbType.DateTime).Value = FieldDateArray[l].ToString();
                            break;
                    }
                }
                Cmd.ExecuteNonQuery();
                _conn1.Close();
            }
        }


        //按起始记录边界查询记录集
        public override DataSet DsStartEnd(string TableName, string[] fieldArr, string primaryfield, string whereString, int startint, int endint)
        {
            // Pages through rows by skipping the first startint-1 rows ordered by primaryfield and
            // taking the next endint-startint+1 of them.
            DataSet ds = new DataSet();

            // i is the page size; for startint 11 and endint 20 it is 10.
            int i = endint - startint + 1;
            if (i > 0)
            {
                // j is the number of rows to skip; for startint 11 it is 10.
                int j = startint - 1;

                string strsql = "select top " + i.ToString();
                //字段
                string strfield = "";
                //连接查询字段
                foreach (string field in fieldArr)
                {
                    strfield = strfield + field + ",";
                }
                // Drops the trailing comma; an empty fieldArr leaves an empty string here and
                // Substring(0, -1) throws ArgumentOutOfRangeException.
                strfield = strfield.Substring(0, strfield.Length - 1);
                // "where 1=1" is always true and lets each later condition be added with "and"
                // without checking whether one came before.
                strsql = strsql + " " + strfield + " from " + TableName + " where 1=1 ";

                // For startint 11, end 20 and a key id, this adds "and (id not in(select top 10 id
                // from T where W order by id))", leaving out the first ten keys; the inner query
                // gets the same filter so it skips matching rows only.
                if (startint > 1)
                {
                    strsql = strsql + "and (" + primaryfield + " not in(select top " + j.ToString() + " " + primaryfield + " from " + TableName;
                    if (whereString.Length > 0)
                    {
                        strsql = strsql + " where " + whereString;
                    }
                    strsql = strsql + " order by " + primaryfield + ")) ";
                }
                // The filter is applied to the outer query as well, so the page is taken from
                // matching rows only.
                if (whereString.Length > 0)
                {
                    strsql = strsql + "and " + whereString;
                }
                // Both the skip list and the page are ordered by primaryfield, so consecutive
                // ranges follow one another; the key must be unique for rows not to be skipped
                // twice or lost.
                strsql = strsql + " order by " + primaryfield;

                SqlConnection _conn1;
                _conn1 = this.Conn();
                _conn1.Open();
                SqlDataAdapter xda = new SqlDataAdapter(strsql, _conn1);
                xda.Fill(ds);
                _conn1.Close();
            }
            else
            {
                // When endint is less than startint the method returns null, not an empty DataSet,
                // so callers must check for null.
                ds = null;
            }
            return ds;
        }

        //一行记录放到数组
        public override string[] RsRowToArray(string TableName, string[] FieldArr, string WhereString)
        {
            // Returns the listed fields of the first matching row as strings, in the order of
            // FieldArr.
            string fieldstr = string.Join(",", FieldArr);
            string[] returnValue = new string[FieldArr.Length];
            string strsql = "select " + fieldstr + " from " + TableName;
            if (WhereString.Length > 0)
            {
                strsql = strsql + " where " + WhereString;
            }
            SqlConnection _conn1;
            _conn1 = this.Conn();
            SqlCommand cmd = new SqlCommand(strsql, _conn1);
            _conn1.Open();
            SqlDataReader rs = cmd.ExecuteReader();
            // Only the first row is read; any further matching rows are ignored.
            if (rs.Read())
            {
                for (int i = 0; i < FieldArr.Length; i++)
                {
                    // Values are read by position, so the array order matches FieldArr; a database
                    // NULL becomes an empty string through DBNull.ToString.
                    returnValue[i] = rs[i].ToString();
                }
            }
            else
            {
                // With no matching row every entry is the four-letter text "null", which differs
                // from the empty string given for a NULL column.
                for (int i = 0; i < FieldArr.Length; i++)
                {
                    returnValue[i] = "null";
                }
            }
            rs.Close();
            _conn1.Close();
            return returnValue;
        }

        #endregion

    }

    //access数据库操作类
    public class Access : DBBase
    {
        /// <summary>
        /// Path of the database file used as the data source; read again on each call like the
        /// MsSql settings.
        /// </summary>
        private string _Path;
        public string Path
        {
            get
            { return this._Path; }
            set
            { this._Path = value; }
        }
        #region 初始化

        /// <summary>
        /// Leaves Path null; it must be set before any query.
        /// </summary>
        public Access()
        {
            this.dbtype = DB.DatabaseType.Access;
        }
        public Access(string AccPath)
        {
            this.dbtype = DB.DatabaseType.Access;
            this._Path = AccPath;
        }
        #endregion

        #region 打开连接

        /// <summary>
        /// Returns a new, unopened connection through the Jet OLE DB provider named in the string;
        /// each method opens and closes its own.
        /// </summary>
        private OleDbConnection Conn()
        {
            OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data source="
            + _Path);
            return conn;
        }
        #endregion

        #region 方法实现

        /// <summary>
        /// Works like MsSql.Ds: fills a new DataSet over a connection opened and closed within this
        /// call.
        /// </summary>
        public override DataSet Ds(string SqlString)
        {
            DataSet ds = new DataSet();
            OleDbConnection _conn1;
            _conn1 = this.Conn();
            _conn1.Open();
            OleDbDataAdapter xda = new OleDbDataAdapter(SqlString, _conn1);
            xda.Fill(ds);
            _conn1.Close();
            return ds;
        }

        /// <summary>
        /// Names the first filled table TableName rather than the default.
        /// </summary>
        public override DataSet Ds(string SqlString, string TableName)
        {
            DataSet ds = new DataSet();
            OleDbConnection _conn1;
            _conn1 = this.Conn();
            _conn1.Open();
            OleDbDataAdapter xda = new OleDbDataAdapter(SqlString, _conn1);
            xda.Fill(ds, TableName);
            _conn1.Close();
            return ds;
        }


        //记录数量
        public override int RecordCount(string TableName, string WhereString)
        {
            // Same query and rules as MsSql.RecordCount; WhereString is raw SQL and must not be
            // null.
            string strsql = "select count(*) from " + TableName;
            if (WhereString.Length > 0)
            {
                strsql = strsql + " where " + WhereString;
            }
            OleDbConnection _conn1;
            _conn1 = this.Conn();
            OleDbCommand cmd = new OleDbCommand(strsql, _conn1);
            _conn1.Open();
            int returnValue = Convert.ToInt32(cmd.ExecuteScalar());
            _conn1.Close();
            return returnValue;
        }

        public override string RsoneField(string TableName, string FieldName, string WhereString)
        {
            string strsql = "select " + FieldName + " from " + TableName;
            if (WhereString.Length > 0)
            {
                strsql = strsql + " where " + WhereString;
            }
            OleDbConnection _conn1;
            _conn1 = this.Conn();
            OleDbCommand cmd = new OleDbCommand(strsql, _conn1);
            _conn1.Open();
            // No row and a NULL value both give an empty string, as in the SQL Server version.
            string returnValue = Convert.ToString(cmd.ExecuteScalar());
            _conn1.Close();
            return returnValue;
        }

        /// <summary>
        /// Runs one statement that returns no rows; the affected count is discarded.
        /// </summary>
        public override void Execute(string SqlString)
        {
            OleDbConnection _conn1;
            _conn1 = this.Conn();
            _conn1.Open();
            OleDbCommand cmd = new OleDbCommand(SqlString, _conn1);
            cmd.ExecuteNonQuery();
            _conn1.Close();
        }


        /// <summary>
        /// Same parallel-array rules and statement shape as MsSql.XInsert; mismatched or empty
        /// arrays make it return without inserting.
        /// </summary>
        public override void XInsert(string TableName, string[] FieldArray, int[] FieldDateTypeArray, string[] FieldDateArray)
        {
            bool blnInput;
            blnInput = true;
            int i = FieldArray.Length;//表字段个数
            int j = FieldDateTypeArray.Length;
            int k = FieldDateArray.Length;

            if (i >= 1 && j >= 1 && k >= 1)
            {
                if (i != j || j != k || i != k)
                {
                    blnInput = false;
                }
            }
            else
            {
                blnInput = false;
            }
            if (blnInput)
            {
                string strsql1 = "insert into " + TableName + " (";
                string strsql2 = " values (";

                for (int l = 0; l < i; l++)
                {
                    if (l != (i - 1))
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + ",";
                        strsql2 = strsql2 + "@" + FieldArray[l].ToString() + ",";
                    }
                    else
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + ")";
                        strsql2 = strsql2 + "@" + FieldArray[l].ToString() + ")";
                    }
                }
                strsql1 = strsql1 + strsql2;
                OleDbConnection _conn1;
                _conn1 = this.Conn();
                _conn1.Open();
                OleDbCommand Cmd = new OleDbCommand(strsql1, _conn1);
                // OLE DB binds parameters by position in the text, not by name, so adding them in
                // FieldArray order is what lines each value up with its placeholder.
                for (int l = 0; l < i; l++)
                {
                    switch (FieldDateTypeArray[l])
                    {
                        case 0://文本
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.VarChar).Value = FieldDateArray[l].ToString();
                            break;
                        case 1://数字
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.Integer).Value = Convert.ToInt32(FieldDateArray[l].ToString());
                            break;
                        case 2://长文本
                            // Long text uses LongVarChar, the OLE DB counterpart of the Text type
                            // used for SQL Server.
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.LongVarChar).Value = FieldDateArray[l].ToString();
                            break;
                        case 3://日期
                            // The date text is sent as DBTimeStamp and converted by the provider
                            // when the command runs.
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.DBTimeStamp).Value = FieldDateArray[l].ToString();
                            break;
                    }
                }
                Cmd.ExecuteNonQuery();
                _conn1.Close();
            }
        }

        //定义修改方法
        public override void XUpdate(string TableName, string[] FieldArray, int[] FieldDateTypeArray, string[] FieldDateArray, string WhereString)
        {
            // Same checks as XInsert; with an empty WhereString the update covers every row.
            bool blnInput;
            blnInput = true;
            int i = FieldArray.Length;
            int j = FieldDateTypeArray.Length;
            int k = FieldDateArray.Length;

            if (i >= 1 && j >= 1 && k >= 1)
            {
                if (i != j || j != k || i != k)
                {
                    blnInput = false;
                }
            }
            else
            {
                blnInput = false;
            }
            if (blnInput)
            {
                string strsql1 = "update " + TableName + " set ";
                for (int l = 0; l < i; l++)
                {
                    if (l != (i - 1))
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + "=@" + FieldArray[l].ToString() + ",";
                    }
                    else
                    {
                        strsql1 = strsql1 + FieldArray[l].ToString() + "=@" + FieldArray[l].ToString() + " ";
                    }
                }
                if (WhereString.Length > 0)
                {
                    strsql1 = strsql1 + "where " + WhereString;
                }

                OleDbConnection _conn1;
                _conn1 = this.Conn();
                _conn1.Open();
                OleDbCommand Cmd = new OleDbCommand(strsql1, _conn1);
                // Parameters are added in the order their placeholders appear in the set list,
                // which OLE DB needs because it matches them by position.
                for (int l = 0; l < i; l++)
                {
                    switch (FieldDateTypeArray[l])
                    {
                        case 0://文本
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.VarChar).Value = FieldDateArray[l].ToString();
                            break;
                        case 1://数字
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.Integer).Value = Convert.ToInt32(FieldDateArray[l].ToString());
                            break;
                        case 2://长文本
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.LongVarChar).Value = FieldDateArray[l].ToString();
                            break;
                        case 3://日期
                            Cmd.Parameters.Add("@" + FieldArray[l].ToString(), OleDbType.DBTimeStamp).Value = FieldDateArray[l].ToString();
                            break;
                    }
                }
                Cmd.ExecuteNonQuery();
                _conn1.Close();
            }
        }

        //按起始记录边界查询记录集
        public override DataSet DsStartEnd(string TableName, string[] fieldArr, string primaryfield, string whereString, int startint, int endint)
        {
            // Same top / not in paging as MsSql.DsStartEnd; an empty range returns null, and an
            // empty fieldArr makes Substring throw.
            DataSet ds = new DataSet();

            int i = endint - startint + 1;
            if (i > 0)
            {
                int j = startint - 1;

                string strsql = "select top " + i.ToString();

                string strfield = "";
                //连接查询字段
                foreach (string field in fieldArr)
                {
                    strfield = strfield + field + ",";
                }
                strfield = strfield.Substring(0, strfield.Length - 1);
                strsql = strsql + " " + strfield + " from " + TableName + " where 1=1 ";

                // Skips the subquery when startint is 1 or less, so the first page is just the top
                // i rows.
                if (startint > 1)
                {
                    strsql = strsql + "and (" + primaryfield + " not in(select top " + j.ToString() + " " + primaryfield + " from " + TableName;
                    if (whereString.Length > 0)
                    {
                        strsql = strsql + " where " + whereString;
                    }
                    strsql = strsql + " order by " + primaryfield + ")) ";
                }
                if (whereString.Length > 0)
                {
                    strsql = strsql + "and " + whereString;
                }
                strsql = strsql + " order by " + primaryfield;

                OleDbConnection _conn1;
                _conn1 = this.Conn();
                _conn1.Open();
                OleDbDataAdapter xda = new OleDbDataAdapter(strsql, _conn1);
                xda.Fill(ds);
                _conn1.Close();
            }
            else
            {
                ds = null;
            }
            return ds;
        }

        //一行记录放到数组
        public override string[] RsRowToArray(string TableName, string[] FieldArr, string WhereString)
        {
            // Reads only the first matching row; with no row each entry is the text "null", while
            // a NULL column gives an empty string.
            string fieldstr = string.Join(",", FieldArr);
            string[] returnValue = new string[FieldArr.Length];
            string strsql = "select " + fieldstr + " from " + TableName;
            if (WhereString.Length > 0)
            {
                strsql = strsql + " where " + WhereString;
            }
            OleDbConnection _conn1;
            _conn1 = this.Conn();
            OleDbCommand cmd = new OleDbCommand(strsql, _conn1);
            _conn1.Open();
            OleDbDataReader rs = cmd.ExecuteReader();
            if (rs.Read())
            {
                for (int i = 0; i < FieldArr.Length; i++)
                {
                    returnValue[i] = rs[i].ToString();
                }
            }
            else
            {
                for (int i = 0; i < FieldArr.Length; i++)
                {
                    returnValue[i] = "null";
                }
            }
            rs.Close();
            _conn1.Close();
            return returnValue;
        }

        #endregion      
    }

    //声明用的枚举
    public class DB
    {
        /// <summary>
        /// Holds no state; the class only serves to scope the DatabaseType enum as DB.DatabaseType.
        /// </summary>
        public DB()
        {
        }

        /// <summary>
        /// Values stored in DBBase.dbtype: each subclass constructor sets its own member.
        /// </summary>
        public enum DatabaseType
        {
            Access = 0,
            Mssql = 1,
        }
    }
}
