/*
 * Wraps SQL Server access behind a connection string rebuilt from application settings on every
 * use, and adds an Excel reader over OLE DB. Most methods open their own SqlConnection and close
 * it before returning; ExecuteReader instead hands the open connection to the returned reader.
 * Overloads without a CommandType or parameters forward to the full overload with CommandType.Text
 * and null. The transaction methods run a list of statements on one connection and roll back on a
 * SqlException, and SaveDgvChg writes a DataTable's pending changes back through a command
 * builder.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections.Generic;
using UserAuthority.Common;

namespace UserAuthority.dbHelper
{
    /// <summary>
    /// DB keeps no fields; every method reads connectionString afresh, so instances are
    /// interchangeable.
    /// </summary>
    public class DB
    {
        #region  公用方法
        private string connectionString
        {
            get
            {
                string st = @"<encrypted-connection-string>";
                st = ConfigurationManager.AppSettings["connstring"] == null
                            ? st : ConfigurationManager.AppSettings["connstring"].ToString();
                string LocalDBIP = ConfigurationManager.AppSettings["LocalDBIP"] == null ? @"127.0.0.1\SQLEXPRESS"
                       : ConfigurationManager.AppSettings["LocalDBIP"].ToString();
                return String.Format(Mtd.Decrypt("<encryption-key>", st), LocalDBIP, 15);
            }
        }
        #region DataTable
        /// <summary>
        /// 获取DataTable
        /// </summary>
        public DataTable ExecuteDataTable(string sql, CommandType commandType)
        {
            // A catch with a bare throw rethrows the same exception with its stack trace intact,
            // so the caller sees exactly what the full overload raised.
            try
            {
                return ExecuteDataTable(sql, commandType, null);
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// 获取查询的DataTable，返回结果集
        /// </summary>
        public DataTable ExecuteDataTable(string sql)
        {
            try
            {
                return ExecuteDataTable(sql, CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取查询的DataTable，返回结果集
        /// </summary>
        public DataTable ExecuteDataTable(string sql, CommandType commandtype, SqlParameter[] parameters)
        {
            // The table is created before connecting, so a query that returns no rows still yields
            // a non-null, empty DataTable.
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = new SqlCommand(sql, conn))
                {
                    try
                    {
                        cmd.CommandType = commandtype;
                        // Each SqlParameter is added to this command's collection; a parameter
                        // object already held by another command's collection makes Add throw
                        // ArgumentException, so a parameter array cannot be passed to a second
                        // call unchanged.
                        if (parameters != null)
                        {
                            foreach (SqlParameter parameter in parameters)
                            {
                                cmd.Parameters.Add(parameter);
                            }
                        }
                        // The connection is never opened here; the adapter opens it for Fill and
                        // closes it again because it found it closed.
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        da.Fill(dt);
                    }
                    catch (SqlException e)
                    {
                        throw e;
                    }
                    finally
                    {
                        conn.Close();
                        cmd.Connection.Close();
                    }
                }
            }
            return dt;
        }
        #endregion

        #region DataSet
        /// <summary>
        /// 执行查询并返回数据库对象DataSet
        /// </summary>
        /// <param name="SQLString">要操作的SQL语句</param>
        /// <returns>返回DataSet</returns>
        public DataSet Query(string SQLString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                DataSet ds = new DataSet();
                try
                {
                    // The connection is opened before Fill, so the adapter leaves it open and the
                    // using block closes it; results go into a table named "ds".
                    connection.Open();
                    SqlDataAdapter command = new SqlDataAdapter(SQLString, connection);
                    command.Fill(ds, "ds");
                }
                catch (SqlException ex)
                {
                    // A SqlException is rewrapped as a plain Exception carrying only its message,
                    // so callers cannot catch SqlException from this method.
                    throw new Exception(ex.Message);
                }
                return ds;
            }
        }
        #endregion

        #region DataReader
        /// <summary>
        /// 返回DataReader
        /// </summary>
        public SqlDataReader ExecuteReader(string sql)
        {
            try
            {
                return ExecuteReader(sql, CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }
        public SqlDataReader ExecuteReader(string sql, CommandType commandType)
        {
            try
            {
                return ExecuteReader(sql, commandType, null);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 返回DataReader
        /// </summary>
        public SqlDataReader ExecuteReader(string sql, CommandType commandType, SqlParameter[] parameters)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand com = new SqlCommand(sql, conn);
            com.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter para in parameters)
                {
                    com.Parameters.Add(para);
                }
            }
            try
            {
                conn.Open();
                // CloseConnection ties the connection to the reader: the caller must close or
                // dispose the returned reader, which then closes the connection. Here the
                // connection is closed only when Open or ExecuteReader throws a SqlException.
                return com.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (SqlException ex)
            {
                conn.Close();
                throw ex;
            }
        }
        #endregion
        #region ExecuteScalar
        /// <summary>
        /// 返回查询的第一行第一列
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            try
            {
                return ExecuteScalar(sql, System.Data.CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }
        public object ExecuteScalar(string sql, System.Data.CommandType commandType)
        {
            try
            {
                return ExecuteScalar(sql, commandType, null);
            }
            catch
            {
                throw;
            }
        }

        public object ExecuteScalar(string sql, System.Data.CommandType commandType, System.Data.SqlClient.SqlParameter[] parameters)
        {
            // On success ExecuteScalar returns the first column of the first row, null when there
            // are no rows and DBNull.Value when that cell is NULL.
            object result = null;
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand com = new SqlCommand(sql, conn);
            com.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter para in parameters)
                {
                    com.Parameters.Add(para);
                }
            }
            try
            {
                conn.Open();
                result = com.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
                com.Connection.Close();
            }
            return result;
        }
        #endregion

        #region Insert ,update , delete 

        public int ExecuteNonQuery(string sql)
        {
            try
            {
                return ExecuteNonQuery(sql, System.Data.CommandType.Text, null);
            }
            catch
            {
                throw;
            }
        }
        public int ExecuteNonQuery(string sql, System.Data.CommandType commandType)
        {
            try
            {
                return ExecuteNonQuery(sql, commandType, null);
            }
            catch
            {
                throw;
            }
        }

        public int ExecuteNonQuery(string sql, System.Data.CommandType commandType, System.Data.SqlClient.SqlParameter[] parameters)
        {
            int result = 0;
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand com = new SqlCommand(sql, conn);
            com.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter para in parameters)
                {
                    com.Parameters.Add(para);
                }
            }
            try
            {
                conn.Open();
                // Returns the number of rows affected for INSERT, UPDATE and DELETE, and -1 for
                // other statements.
                result = com.ExecuteNonQuery();

            }
            catch (SqlException ex)
            {
                throw ex;
            }
            finally
            {
                conn.Close();
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 获取数据库SchemaTable
        /// </summary>
        public DataTable GetTables()
        {
            DataTable schema = null;
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // The "Tables" collection returns one row per table or view, with catalog, schema,
                // name and type columns.
                schema = conn.GetSchema("Tables");
            }
            return schema;
        }

        /// <summary>
        /// 执行多条SQL语句，实现数据库事务(ArrayList方式)。
        /// </summary>
        /// <param name="SqlList">Sql语句列表</param>
        public void ExecuteSqlTran(ArrayList SqlList)
        {
            // All statements share one command bound to one transaction, so they are committed
            // together after the last succeeds, or rolled back together on a SqlException.
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            SqlTransaction tx = conn.BeginTransaction();
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SqlList.Count; n++)
                {
                    string strsql = SqlList[n].ToString();
                    // Entries whose trimmed text is shorter than two characters are skipped: for
                    // the list "UPDATE ...", " ", ";" only the first runs. A null entry makes
                    // ToString throw NullReferenceException.
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
            catch (SqlException E)
            {
                tx.Rollback();
                throw E;

            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }

        }

        /// <summary>
        /// 执行多条SQL语句，实现数据库事务(ArrayList方式)。
        /// </summary>
        /// <param name="SqlList">Sql语句列表</param>
        /// <returns>成功是否</returns>
        public bool ExecuteSqlTran_1(ArrayList SqlList)
        {
            // Same as ExecuteSqlTran(ArrayList) but returns true after the commit; it never
            // returns false, since every failure leaves by an exception.
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            SqlTransaction tx = conn.BeginTransaction();
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SqlList.Count; n++)
                {
                    string strsql = SqlList[n].ToString();
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
                return true;
            }
            catch (SqlException E)
            {
                tx.Rollback();
                throw E;
            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }

        }

        /// <summary>
        /// 执行多条SQL语句，实现数据库事务（泛型）。
        /// </summary>
        /// <param name="SqlList">Sql语句列表</param>
        public void ExecuteSqlTran(List<string> SqlList)
        {
            // Generic counterpart of the ArrayList version with the same skip rule and rollback;
            // ToString on a string returns it unchanged.
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;
            SqlTransaction tx = conn.BeginTransaction();
            cmd.Transaction = tx;
            try
            {
                for (int n = 0; n < SqlList.Count; n++)
                {
                    string strsql = SqlList[n].ToString();
                    if (strsql.Trim().Length > 1)
                    {
                        cmd.CommandText = strsql;
                        cmd.ExecuteNonQuery();
                    }
                }
                tx.Commit();
            }
            catch (SqlException E)
            {
                tx.Rollback();
                throw E;

            }
            finally
            {
                conn.Close();
                cmd.Connection.Close();
            }

        }
        /// <summary>
        /// 通过DATASET和DataGridView更新数据库
        /// </summary>
        public void SaveDgvChg(string sql, DataTable dt, DataGridView dgv)
        {
            SqlConnection Sqlcon = new SqlConnection(connectionString);
            try
            {
                // sql must be a SELECT over one table with a primary key or unique column, because
                // SqlCommandBuilder derives the INSERT, UPDATE and DELETE commands from it; Update
                // then sends every added, modified or deleted row of dt and accepts its changes.
                SqlDataAdapter sda = new SqlDataAdapter(sql, Sqlcon);
                SqlCommandBuilder cb = new SqlCommandBuilder(sda); //根据最初的adapter自动生成一个command对象
                sda.Update(dt);
                // Control.Update only repaints the grid; the data was already written by
                // sda.Update.
                dgv.Update();
            }
            catch (SqlException myerr)
            {
                throw myerr;
            }
            finally
            {
                if (Sqlcon != null)
                {
                    Sqlcon.Close();
                }
            }
        }
        /// <summary>
        /// 通过DATASET更新数据库
        /// </summary>
        public void SaveDgvChg(string sql, DataTable dt)
        {
            SqlConnection Sqlcon = new SqlConnection(connectionString);
            try
            {
                SqlDataAdapter sda = new SqlDataAdapter(sql, Sqlcon);
                // cb is never read, but constructing it attaches the generated commands to sda,
                // which Update needs.
                SqlCommandBuilder cb = new SqlCommandBuilder(sda); //根据最初的adapter自动生成一个command对象
                sda.Update(dt);
            }
            catch (SqlException myerr)
            {
                throw myerr;
            }
            finally
            {
                if (Sqlcon != null)
                {
                    Sqlcon.Close();
                }
            }
        }

        #region Excel导入到数据库

        #region 读取Excel内容到table
        /// <summary>
        /// 读取Excel内容到DataTable
        /// </summary>
        /// <param name="ExcelPath">需要读取的excel路径</param>
        public DataTable GetExcelSheetData(string ExcelPath, string strSQL)
        {
            string connString = "";
            string fileEx = System.IO.Path.GetExtension(ExcelPath);
            // Only an extension equal to ".xls" in any case gives clr 11 and the Jet 4.0 provider;
            // everything else, including ".xlsx" or a path without an extension, gives 12 and the
            // ACE 12.0 provider. For example "Book.XLS" reads with Jet and "Book.xlsx" with ACE.
            double clr = fileEx.Equals(".xls", StringComparison.OrdinalIgnoreCase) ? 11 : 12;
            if (clr <= 11)//office 2003及以下版本下读取excel
            {
                // HDR=Yes takes the first sheet row as column names, and IMEX=1 reads columns of
                // mixed types as text.
                connString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source =" + ExcelPath + ";Extended Properties='Excel 8.0;HDR=Yes;IMEX=1'";
            }
            else//office 2007 及以上版本读取exce
            {
                connString = "Provider=Microsoft.ACE.OLEDB.12.0; Data Source =" + ExcelPath + ";Extended Properties='Excel 12.0;HDR=Yes;IMEX=1'";
            }

            OleDbConnection conn = new OleDbConnection(connString);
            DataTable dt = new DataTable();
            try
            {
                conn.Open();

                // strSQL runs against the workbook, so it names a sheet in the provider's form,
                // such as SELECT * FROM [Sheet1$].
                OleDbCommand odbcCmd = new OleDbCommand(strSQL, conn);
                OleDbDataAdapter oleda = new OleDbDataAdapter(odbcCmd);
                oleda.Fill(dt);
            }

            catch
            {
                throw;
            }
            finally
            {
                conn.Close();
            }

            return dt;
        }

        #endregion
        #endregion
        #endregion
    }
}
