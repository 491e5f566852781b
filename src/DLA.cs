/*
 * Wraps each read and write on the archive, photo, word-archive and user tables as one method that
 * builds SQL text and hands it, with OleDb parameters, to a single DataAccess created from the
 * "DATA_BASE" setting. Query methods return a DataSet whose columns carry Chinese display aliases.
 * Insert, update and delete methods return the affected-row count from ExecutiveSql. Searches
 * start from "1=1" so each optional filter can be appended with a leading "and". OleDb binds "?"
 * placeholders by position, so every method adds its parameters in exactly the order the
 * placeholders appear in the text.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace SelbeRix.Common
{
    public class DLA
    {
        /// <summary>
        /// Every method in this class goes through this one DataAccess, so they share its
        /// connection and the rule that calls must not overlap.
        /// </summary>
        DataAccess _dataaccess;
        Settings _setting = new Settings();

        public DLA()
        {
            // The connection string is the "DATA_BASE" node of Settings; DataAccess only builds
            // the connection here and opens it per call, so nothing touches the database until the
            // first query.
            _dataaccess = new DataAccess(_setting.GetNodeValue("DATA_BASE"));
        }

        public DataSet Login(string loginNo, string loginPassword)
        {
            // Both values are bound as parameters; a wrong number or password yields a DataSet
            // whose table has no rows rather than an exception.
            string selectSql = "select * from Users where LoginNo= ? ";
            selectSql += " And LoginPassword= ? ";

            return _dataaccess.QuerySql(selectSql, new OleDbParameter("@LoginNo", loginNo), new OleDbParameter("@LoginPassword", loginPassword));
        }

        public DataSet QueryArchives(string dept, string type, string sdate, string edate, string person, string key, string project)
        {
            // The aliases become the column names of the returned table, so callers must read
            // results by these Chinese headers, not by the database column names.
            string selectSql = "select ArchivesId as '档案编号', ArchivesType as '文档类别',[ArchivesDept] as '部 门',[ArchivesDate] as '日期',[ArchivesPerson] as '人物'";
            selectSql += ",[ArchivesKey] as '关键字',[ArchivesProjectInfo] as '项目信息',[ArchivesFileName] as '附件名称'";
            selectSql += "from Archives";
            selectSql += " where 1=1";
            List<OleDbParameter> parameters = new List<OleDbParameter>();

            // An empty string turns a filter off, so "" means any type; a null argument throws on
            // Length instead.
            if (type.Length > 0)
            {
                selectSql += "and [ArchivesType] = ? ";
                parameters.Add(new OleDbParameter("@ArchivesType", type));
            }

            if (dept.Length > 0)
            {
                selectSql += "and [ArchivesDept]= ? ";
                parameters.Add(new OleDbParameter("@ArchivesDept", dept));
            }

            // The date bounds are always applied and both are inclusive; sdate and edate are
            // passed as strings, so the database converts them when comparing with ArchivesDate.
            selectSql += "and [ArchivesDate] >= ? ";
            parameters.Add(new OleDbParameter("@StartDate", sdate));
            selectSql += "and [ArchivesDate] <= ? ";
            parameters.Add(new OleDbParameter("@EndDate", edate));

            if (person.Length > 0)
            {
                selectSql += "and [ArchivesPerson] like ? ";
                // Wrapping in % makes a substring match, e.g. person "Li" becomes "%Li%" and
                // matches any ArchivesPerson containing Li; % or _ typed by the user keep their
                // LIKE meaning.
                parameters.Add(new OleDbParameter("@ArchivesPerson", "%" + person + "%"));
            }

            if (key.Length > 0)
            {
                selectSql += "and [ArchivesKey] like ? ";
                parameters.Add(new OleDbParameter("@ArchivesKey", "%" + key + "%"));
            }

            if (project.Length > 0)
            {
                selectSql += "and [ArchivesProjectInfo] like ? ";
                parameters.Add(new OleDbParameter("@ArchivesProjectInfo", "%" + project + "%"));
            }

            // The list order follows the order filters were appended, e.g. with type and person
            // given it is type, start date, end date, person, matching the four placeholders.
            return _dataaccess.QuerySql(selectSql, parameters.ToArray());
        }

        public int Archives(string dept, string type, string date, string person, string key, string project, string fileName, int userId)
        {
            string insertSql = "INSERT INTO [Archives].[dbo].[Archives]\r\n" +
                "           ([ArchivesType]\r\n" +
                "           ,[ArchivesDept]\r\n" +
                "           ,[ArchivesDate]\r\n" +
                "           ,[ArchivesPerson]\r\n" +
                "           ,[ArchivesKey]\r\n" +
                "           ,[ArchivesProjectInfo]\r\n" +
                "           ,[ArchivesFileName]\r\n" +
                "           ,[CreateUserId])\r\n" +
                "     VALUES\r\n" +
                "           (";

            // The seven placeholders bind to the seven parameters below in column order; userId is
            // written into the text as its decimal digits, e.g. 12 becomes "12".
            insertSql += "?,?,?,?,?,?,?," + _dataaccess.SQLQ(userId);
            insertSql+=")";

            return _dataaccess.ExecutiveSql(insertSql,
                new OleDbParameter("@ArchivesType", type),
                new OleDbParameter("@ArchivesDept", dept),
                new OleDbParameter("@ArchivesDate", date),
                new OleDbParameter("@ArchivesPerson", person),
                new OleDbParameter("@ArchivesKey", key),
                new OleDbParameter("@ArchivesProjectInfo", project),
                new OleDbParameter("@ArchivesFileName", fileName));
        }

        public int UpdateArchives(string dept, string type, string date, string person, string key, string project, string filename, int recId)
        {
            // Every column is overwritten; there is no partial update, so callers must pass the
            // current value of any field they do not change.
            string updateSql = "UPDATE [Archives].[dbo].[Archives]";
            updateSql += "SET [ArchivesType] = ? ";
            updateSql += ",[ArchivesDept] = ? ";
            updateSql += ",[ArchivesDate] = ? ";
            updateSql += ",[ArchivesPerson] = ? ";
            updateSql += ",[ArchivesKey] = ? ";
            // FileName comes before ProjectInfo in this SET list, and the parameters below follow
            // the same order; reordering one without the other would store each value in the other
            // column.
            updateSql += ",[ArchivesFileName] = ? ";
            updateSql += ",[ArchivesProjectInfo] = ? ";
            // The record is selected by recId written into the text; an id that matches nothing
            // returns 0.
            updateSql += "WHERE ArchivesId=" + _dataaccess.SQLQ(recId);

            return _dataaccess.ExecutiveSql(updateSql,
                new OleDbParameter("@ArchivesType", type),
                new OleDbParameter("@ArchivesDept", dept),
                new OleDbParameter("@ArchivesDate", date),
                new OleDbParameter("@ArchivesPerson", person),
                new OleDbParameter("@ArchivesKey", key),
                new OleDbParameter("@ArchivesFileName", filename),
                new OleDbParameter("@ArchivesProjectInfo", project));
        }

        public int DeleteArchives(int recId)
        {
            // The numeric id is formatted straight into the text, and a missing id deletes nothing
            // and returns 0.
            string deleteSql = "DELETE FROM [Archives].[dbo].[Archives] WHERE ArchivesId=" + recId.ToString();

            return _dataaccess.ExecutiveSql(deleteSql);
        }

        public DataSet QueryPhotos(string dept, string sdate, string edate, string person, string key, string project)
        {
            // Same search pattern as QueryArchives on the Photos table; person filters PhotoName.
            string selectSql = "SELECT PhotoId as '照片编号',[PhotoDept] as '部门'";
            selectSql += ",[PhotoName] as '姓名'";
            selectSql += ",[PhotoDate] as '日期'";
            selectSql += ",[PhotoKey] as '关键字'";
            selectSql += ",[PhotoProject] as '项目信息'";
            selectSql += ",[PhotoFile] as '照片'";
            selectSql += "FROM [Archives].[dbo].[Photos]";
            selectSql += "WHERE 1=1";
            List<OleDbParameter> parameters = new List<OleDbParameter>();

            if(dept.Length>0)
            {
                selectSql+="AND [PhotoDept]= ? ";
                parameters.Add(new OleDbParameter("@PhotoDept", dept));
            }

            if(person.Length>0)
            {
                selectSql+="AND [PhotoName] like ? ";
                parameters.Add(new OleDbParameter("@PhotoName", "%" + person + "%"));
            }

            // The date bounds come after dept and person here, so the parameter order is dept,
            // person, start, end, key, project, matching the placeholder order.
            selectSql+="AND [PhotoDate]>= ? ";
            parameters.Add(new OleDbParameter("@StartDate", sdate));
            selectSql += "AND [PhotoDate]<= ? ";
            parameters.Add(new OleDbParameter("@EndDate", edate));

            if(key.Length>0)
            {
                selectSql += "AND [PhotoKey] like ? ";
                parameters.Add(new OleDbParameter("@PhotoKey", "%" + key + "%"));
            }

            if (project.Length > 0)
            {
                selectSql += "AND [PhotoProject] like ? ";
                parameters.Add(new OleDbParameter("@PhotoProject", "%" + project + "%"));
            }

            return _dataaccess.QuerySql(selectSql, parameters.ToArray());
        }

        public int Photos(string dept, string date, string person, string key, string project, string fileName, int userId)
        {
            string insertSql = "INSERT INTO [Archives].[dbo].[Photos]\r\n" +
                "           ([PhotoDept]\r\n" +
                "           ,[PhotoDate]\r\n" +
                "           ,[PhotoName]\r\n" +
                "           ,[PhotoKey]\r\n" +
                "           ,[PhotoProject]\r\n" +
                "           ,[PhotoFile]\r\n" +
                "           ,[CreateUserId])\r\n" +
                "     VALUES\r\n" +
                "           (";

            // Six placeholders bind in column order Dept, Date, Name, Key, Project, File; userId
            // is appended as literal digits.
            insertSql += "?,?,?,?,?,?," + _dataaccess.SQLQ(userId);
            insertSql += ")";

            return _dataaccess.ExecutiveSql(insertSql,
                new OleDbParameter("@PhotoDept", dept),
                new OleDbParameter("@PhotoDate", date),
                new OleDbParameter("@PhotoName", person),
                new OleDbParameter("@PhotoKey", key),
                new OleDbParameter("@PhotoProject", project),
                new OleDbParameter("@PhotoFile", fileName));
        }

        public int UpdatePhotos(string dept, string date, string person, string key, string project, string fileName, int recId)
        {
            string updateSql = "UPDATE [Archives].[dbo].[Photos]";
            // The SET order here differs from the insert: Name, Date, Project, Key, File, Dept,
            // and the parameter list mirrors it one for one.
            updateSql += "SET [PhotoName] = ? ";
            updateSql += ",[PhotoDate] = ? ";
            updateSql += ",[PhotoProject] = ? ";
            updateSql += ",[PhotoKey] = ? ";
            updateSql += ",[PhotoFile] = ? ";
            updateSql += ",[PhotoDept] = ? ";
            updateSql += "WHERE PhotoId=" + _dataaccess.SQLQ(recId);

            return _dataaccess.ExecutiveSql(updateSql,
                new OleDbParameter("@PhotoName", person),
                new OleDbParameter("@PhotoDate", date),
                new OleDbParameter("@PhotoProject", project),
                new OleDbParameter("@PhotoKey", key),
                new OleDbParameter("@PhotoFile", fileName),
                new OleDbParameter("@PhotoDept", dept));
        }

        public int DeletePhotos(int recId)
        {
            string deleteSql = "DELETE FROM [Archives].[dbo].[Photos] WHERE PhotoId=" + recId.ToString();

            return _dataaccess.ExecutiveSql(deleteSql);
        }

        public DataSet QueryWordArchives(string dept, string type, string sdate, string edate, string person, string key, string project)
        {
            // Same filters and parameter order as QueryArchives, but reading WordArchives; only
            // the first column alias differs.
            string selectSql = "select ArchivesId as '文档编号', ArchivesType as '文档类别',[ArchivesDept] as '部 门',[ArchivesDate] as '日期',[ArchivesPerson] as '人物'";
            selectSql += ",[ArchivesKey] as '关键字',[ArchivesProjectInfo] as '项目信息',[ArchivesFileName] as '附件名称'";
            selectSql += "from WordArchives";
            selectSql += " where 1=1";
            List<OleDbParameter> parameters = new List<OleDbParameter>();

            if (type.Length > 0)
            {
                selectSql += "and [ArchivesType] = ? ";
                parameters.Add(new OleDbParameter("@ArchivesType", type));
            }

            if (dept.Length > 0)
            {
                selectSql += "and [ArchivesDept]= ? ";
                parameters.Add(new OleDbParameter("@ArchivesDept", dept));
            }

            selectSql += "and [ArchivesDate] >= ? ";
            parameters.Add(new OleDbParameter("@StartDate", sdate));
            selectSql += "and [ArchivesDate] <= ? ";
            parameters.Add(new OleDbParameter("@EndDate", edate));

            if (person.Length > 0)
            {
                selectSql += "and [ArchivesPerson] like ? ";
                parameters.Add(new OleDbParameter("@ArchivesPerson", "%" + person + "%"));
            }

            if (key.Length > 0)
            {
                selectSql += "and [ArchivesKey] like ? ";
                parameters.Add(new OleDbParameter("@ArchivesKey", "%" + key + "%"));
            }

            if (project.Length > 0)
            {
                selectSql += "and [ArchivesProjectInfo] like ? ";
                parameters.Add(new OleDbParameter("@ArchivesProjectInfo", "%" + project + "%"));
            }

            return _dataaccess.QuerySql(selectSql, parameters.ToArray());
        }

        public int WordArchives(string dept, string type, string date, string person, string key, string project, string fileName, int userId)
        {
            string insertSql = "INSERT INTO [Archives].[dbo].[WordArchives]\r\n" +
                "           ([ArchivesType]\r\n" +
                "           ,[ArchivesDept]\r\n" +
                "           ,[ArchivesDate]\r\n" +
                "           ,[ArchivesPerson]\r\n" +
                "           ,[ArchivesKey]\r\n" +
                "           ,[ArchivesProjectInfo]\r\n" +
                "           ,[ArchivesFileName]\r\n" +
                "           ,[CreateUserId])\r\n" +
                "     VALUES\r\n" +
                "           (";

            // Mirrors Archives: seven positional values plus the user id written into the text.
            insertSql += "?,?,?,?,?,?,?," + _dataaccess.SQLQ(userId);
            insertSql += ")";

            return _dataaccess.ExecutiveSql(insertSql,
                new OleDbParameter("@ArchivesType", type),
                new OleDbParameter("@ArchivesDept", dept),
                new OleDbParameter("@ArchivesDate", date),
                new OleDbParameter("@ArchivesPerson", person),
                new OleDbParameter("@ArchivesKey", key),
                new OleDbParameter("@ArchivesProjectInfo", project),
                new OleDbParameter("@ArchivesFileName", fileName));
        }

        public int UpdateWordArchives(string dept, string type, string date, string person, string key, string project, string filename, int recId)
        {
            string updateSql = "UPDATE [Archives].[dbo].[WordArchives]";
            updateSql += "SET [ArchivesType] = ? ";
            updateSql += ",[ArchivesDept] = ? ";
            updateSql += ",[ArchivesDate] = ? ";
            updateSql += ",[ArchivesPerson] = ? ";
            updateSql += ",[ArchivesKey] = ? ";
            // As in UpdateArchives, FileName precedes ProjectInfo, and the parameters keep that
            // order.
            updateSql += ",[ArchivesFileName] = ? ";
            updateSql += ",[ArchivesProjectInfo] = ? ";
            updateSql += "WHERE ArchivesId=" + _dataaccess.SQLQ(recId);

            return _dataaccess.ExecutiveSql(updateSql,
                new OleDbParameter("@ArchivesType", type),
                new OleDbParameter("@ArchivesDept", dept),
                new OleDbParameter("@ArchivesDate", date),
                new OleDbParameter("@ArchivesPerson", person),
                new OleDbParameter("@ArchivesKey", key),
                new OleDbParameter("@ArchivesFileName", filename),
                new OleDbParameter("@ArchivesProjectInfo", project));
        }

        public int DeleteWordArchives(int recId)
        {
            string deleteSql = "DELETE FROM [Archives].[dbo].[WordArchives] WHERE ArchivesId=" + recId.ToString();

            return _dataaccess.ExecutiveSql(deleteSql);
        }

        public int AddAccout(string userName, string pwd)
        {
            // userName fills both UserName and LoginNo, so a new account's login number equals its
            // name.
            string addSql = "INSERT INTO [Archives].[dbo].[Users]\r\n" +
            "           ([UserName]\r\n" +
            "           ,[LoginNo]\r\n" +
            "           ,[LoginPassword])\r\n" +
            "     VALUES\r\n" +
            "           (";

            addSql += "?,?,?" + ")";

            return _dataaccess.ExecutiveSql(addSql,
                new OleDbParameter("@UserName", userName),
                new OleDbParameter("@LoginNo", userName),
                new OleDbParameter("@LoginPassword", pwd));
        }

        public int UpdateAccount(string uname, string pwd)
        {
            string updateSql = "UPDATE [Archives].[dbo].[Users]";
            // Rows are matched by LoginNo, not UserId, so every row with that login gets the new
            // password; the password parameter is added first because its placeholder comes before
            // the WHERE one.
            updateSql += "SET [LoginPassword] = ? ";
            updateSql += " WHERE LoginNo= ? ";

            return _dataaccess.ExecutiveSql(updateSql,
                new OleDbParameter("@LoginPassword", pwd),
                new OleDbParameter("@LoginNo", uname));
        }
        public int DeleteAccount(int uId)
        {
            // Deletes by numeric UserId, unlike UpdateAccount, which matches by LoginNo.
            string deleteSql = "DELETE FROM [Archives].[dbo].[Users] WHERE UserId=" + uId;
            return _dataaccess.ExecutiveSql(deleteSql);
        }

        public DataSet GetAll()
        {
            // Returns only the id and login number of every user, with no filter and no password
            // column.
            string selectSql = "select UserId,LoginNo from users";
            return _dataaccess.QuerySql(selectSql);
        }
    }
}
