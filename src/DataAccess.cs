/*
 * Runs SQL through one OleDbConnection owned by the instance, opening it at the start of each call
 * and closing it in finally, so it is never left open between calls. Write methods run
 * ExecuteNonQuery inside a ReadCommitted transaction that is committed on success and rolled back
 * on failure. Query methods fill a new DataSet through an OleDbDataAdapter. Command, transaction,
 * adapter and result live in fields shared by all methods, so calls on one instance must not run
 * at the same time. Failures are rethrown as a plain Exception carrying only the original message,
 * and the SQLQ and SQLQC helpers format values as SQL literals.
 */
using System.Data;
using System.Data.OleDb;
using System.Globalization;

namespace SelbeRix.Common
{
    /// <summary>
    /// 数据库访问类
    /// </summary>
    public class DataAccess
    {
        #region Declaration
        private string _sConnectionString;
        private OleDbConnection _oConnection;
        private OleDbCommand _oCommand;
        private OleDbTransaction _oTran;
        private OleDbDataAdapter _oAdpter;
        /// <summary>
        /// Starts at -1 and holds the row count of the most recent successful write.
        /// </summary>
        private int _nResult = -1;
        private DataSet oDs;
        #endregion

        #region Constructors
        public DataAccess(string sConnectionString)
        {
            try
            {
                this._sConnectionString = sConnectionString;
                // Constructing the connection does not open it; a malformed connection string can
                // already fail here and is rethrown with the init prefix.
                this._oConnection = new OleDbConnection(this._sConnectionString);
            }
            catch (System.Exception e)
            {
                throw new System.Exception("初始化数据库失败.\r\n错误信息:" + e.Message);
            }
        }
        #endregion

        #region 测试连接方法
        /// <summary>
        /// Returns true or throws; it never returns false, and the connection is closed again
        /// either way.
        /// </summary>
        public bool ConnectTest()
        {
            try
            {
                _oConnection.Open();
            }
            catch (System.Exception e)
            {
                throw new System.Exception("连接数据库失败!\r\n错误信息:" + e.Message);
            }
            finally
            {
                _oConnection.Close();
            }
            return true;
        }
        #endregion

        #region 插入，修改，删除操作
        public int ExecutiveSql(string sExecuteSql)
        {
            try
            {
                // Creates and opens a connection

                _oConnection.Open();
                _oCommand = new OleDbCommand(sExecuteSql, _oConnection);
                _oTran = _oConnection.BeginTransaction(IsolationLevel.ReadCommitted);//使用全局变量_oTran进行连接事余处理
                _oCommand.Transaction = _oTran;
                _nResult = _oCommand.ExecuteNonQuery();
                _oTran.Commit();

            }
            catch (System.Exception ExecutiveException)
            {
                // After Commit or Rollback a transaction's Connection is null, so this rolls back
                // only a transaction still pending; a stale _oTran left from an earlier call, or
                // one never begun because Open failed, is skipped.
                if (_oTran != null && _oTran.Connection != null)
                    _oTran.Rollback();
                // Only the message is kept; the original exception and its stack are not attached.
                throw new System.Exception("更新数据库失败.\r\n错误信息:" + ExecutiveException.Message);
            }
            finally
            {
                _oConnection.Close();
            }
            return _nResult;
        }

        /// <summary>
        /// 带参数更新数据库
        /// </summary>
        /// <param name="sExecuteSql">更新SQL语句</param>
        /// <param name="parameters">参数</param>
        /// <returns>影响行数</returns>
        public int ExecutiveSql(string sExecuteSql, params OleDbParameter[] parameters)
        {
            try
            {
                _oConnection.Open();
                _oCommand = new OleDbCommand(sExecuteSql, _oConnection);
                // The parameters are attached before the transaction starts and are bound in array
                // order to the "?" marks.
                _oCommand.Parameters.AddRange(parameters);
                _oTran = _oConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                _oCommand.Transaction = _oTran;
                _nResult = _oCommand.ExecuteNonQuery();
                _oTran.Commit();
            }
            catch (System.Exception ExecutiveException)
            {
                if (_oTran != null && _oTran.Connection != null)
                    _oTran.Rollback();
                throw new System.Exception("更新数据库失败.\r\n错误信息:" + ExecutiveException.Message);
            }
            finally
            {
                _oConnection.Close();
            }
            return _nResult;
        }
        #endregion

        #region 数据查询方法
        /// <summary>
        /// 查询数据库
        /// </summary>
        /// <param name="sQuerSql">查询SQL语句</param>
        /// <returns>DataSet</returns>
        public DataSet QuerySql(string sQuerSql)
        {
            try
            {
                // Creates and opens a connection
                oDs = new DataSet();
                _oConnection.Open();

                _oCommand = new OleDbCommand(sQuerSql, _oConnection);
                _oAdpter = new OleDbDataAdapter(_oCommand);
                // Fill adds one table per result set to the DataSet; the connection is already
                // open, so Fill leaves it open and finally closes it.
                _oAdpter.Fill(oDs);
            }
            catch (System.Exception QueryException)
            {
                throw new System.Exception("查询数据库失败!\r\n错误信息:" + QueryException.Message);
            }
            finally
            {
                _oConnection.Close();
            }
            // Each call returns a new DataSet; the oDs field only keeps a reference to the latest
            // one.
            return oDs;
        }

        /// <summary>
        /// 带参数查询数据库
        /// </summary>
        /// <param name="sQuerSql">查询SQL语句</param>
        /// <param name="parameters">参数</param>
        /// <returns>DataSet</returns>
        public DataSet QuerySql(string sQuerSql, params OleDbParameter[] parameters)
        {
            try
            {
                oDs = new DataSet();
                _oConnection.Open();

                _oCommand = new OleDbCommand(sQuerSql, _oConnection);
                // An empty parameter array is allowed and behaves like the one-argument overload.
                _oCommand.Parameters.AddRange(parameters);
                _oAdpter = new OleDbDataAdapter(_oCommand);
                _oAdpter.Fill(oDs);
            }
            catch (System.Exception QueryException)
            {
                throw new System.Exception("查询数据库失败!\r\n错误信息:" + QueryException.Message);
            }
            finally
            {
                _oConnection.Close();
            }
            return oDs;
        }
        #endregion

        #region SQL语句辅助方法A
        public string SQLQ(string sData)
        {
            // Doubles each single quote and wraps the result in quotes, e.g. it's becomes 'it''s';
            // a null sData throws.
            return "'" + sData.Replace("'", "''") + "'";
        }
        #endregion 

        #region SQL语句辅助方法B
        public string SQLQ(int nData)
        {
            // Integers need no quoting, so this is just the decimal text, e.g. -3 becomes "-3".
            return nData.ToString();
        }
        #endregion

        #region SQL语句辅助方法C
        public string SQLQC(int nData)
        {
            return nData.ToString() + ",";
        }
        #endregion

        #region SQL语句辅助方法D
        public string SQLQC(float fData)
        {
            // InvariantCulture keeps a dot as decimal separator, so 2.5f always gives "2.5,"
            // whatever the local culture.
            return fData.ToString(CultureInfo.InvariantCulture) + ",";
        }
        #endregion

        #region SQL语句辅助方法E
        public string SQLQC(string sData)
        {
            // Quotes like SQLQ and adds a trailing comma so values can be chained into a VALUES
            // list.
            return "'" + sData.Replace("'", "''") + "',";
        }
        #endregion


    }

}
