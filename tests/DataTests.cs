/*
 * Runs the data layer against a fresh database for every test. xUnit builds a new instance per
 * test, and its constructor deletes Archives.db and replays Archives.sql, so account and record
 * ids restart at 1. The tests cover accounts, the three record kinds with each query filter, and
 * DataAccess's quoting, parameter binding, error messages and rollback. The extern alias reaches
 * the OleDbParameter type the library is built against.
 */
extern alias common;
using System;
using System.Data;
using System.Globalization;
using System.IO;
using SelbeRix.Common;
using Xunit;
using OleDbParameter = common::System.Data.OleDb.OleDbParameter;

public class DataTests
{
    static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// Field initializers run before the constructor body, so this exists before the file is
    /// deleted, while _dla is built only after the schema is in place.
    /// </summary>
    readonly DataAccess _data = new DataAccess(new Settings().GetNodeValue("DATA_BASE"));
    readonly DLA _dla;

    public DataTests()
    {
        // File.Delete does nothing when the file is absent, so the first run needs no database.
        File.Delete(Path.Combine(Dir, "Archives.db"));
        _data.ExecutiveSql(File.ReadAllText(Path.Combine(Dir, "Archives.sql")));
        _dla = new DLA();
    }

    /// <summary>
    /// Collects one column of the first table in row order, giving an empty array when no rows
    /// match, so Assert.Equal can compare whole result lists.
    /// </summary>
    static object[] Column(DataSet ds, int column)
    {
        DataTable table = ds.Tables[0];
        object[] values = new object[table.Rows.Count];
        for (int i = 0; i < values.Length; i++)
            values[i] = table.Rows[i][column];
        return values;
    }

    [Fact]
    public void LogsInWithTheRightPasswordOnly()
    {
        _dla.AddAccout("zhang", "secret");
        Assert.Equal("zhang", _dla.Login("zhang", "secret").Tables[0].Rows[0]["UserName"]);
        // A wrong password yields an empty table, not an exception.
        Assert.Equal(0, _dla.Login("zhang", "wrong").Tables[0].Rows.Count);
    }

    [Fact]
    public void AccountsAreAddedChangedListedAndDeleted()
    {
        Assert.Equal(1, _dla.AddAccout("zhang", "a"));
        Assert.Equal(1, _dla.AddAccout("li", "b"));
        Assert.Equal(1, _dla.UpdateAccount("li", "c"));
        Assert.Equal(1, _dla.Login("li", "c").Tables[0].Rows.Count);
        // Column 1 of GetAll is the user name, listed in insertion order.
        Assert.Equal(new object[] { "zhang", "li" }, Column(_dla.GetAll(), 1));
        // Id 1 is zhang, the first account added.
        Assert.Equal(1, _dla.DeleteAccount(1));
        Assert.Equal(new object[] { "li" }, Column(_dla.GetAll(), 1));
    }

    [Fact]
    public void ArchivesAreAddedQueriedByEachFilterUpdatedAndDeleted()
    {
        Assert.Equal(1, _dla.Archives("财务", "合同", "2024-01-05", "王五", "采购", "一期", "a.doc", 1));
        _dla.Archives("人事", "报告", "2024-03-01", "赵六", "招聘", "二期", "b.doc", 1);
        _dla.Archives("人事", "合同", "2024-06-01", "王七", "续签", "二期", "c.doc", 1);
        // Ids come back as long, the type SQLite integers are read as, hence 1L rather than 1.
        Assert.Equal(new object[] { 1L, 2L, 3L }, Column(_dla.QueryArchives("", "", "2024-01-01", "2024-12-31", "", "", ""), 0));
        Assert.Equal(new object[] { 2L, 3L }, Column(_dla.QueryArchives("人事", "", "2024-01-01", "2024-12-31", "", "", ""), 0));
        Assert.Equal(new object[] { 1L, 3L }, Column(_dla.QueryArchives("", "合同", "2024-01-01", "2024-12-31", "", "", ""), 0));
        // The end date is inclusive: archive 2, dated 2024-03-01, is still returned.
        Assert.Equal(new object[] { 1L, 2L }, Column(_dla.QueryArchives("", "", "2024-01-01", "2024-03-01", "", "", ""), 0));
        // The name, subject and batch filters match a fragment of the text, so 王 finds both 王五 and
        // 王七.
        Assert.Equal(new object[] { 1L, 3L }, Column(_dla.QueryArchives("", "", "2024-01-01", "2024-12-31", "王", "", ""), 0));
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryArchives("", "", "2024-01-01", "2024-12-31", "", "招", ""), 0));
        Assert.Equal(new object[] { 2L, 3L }, Column(_dla.QueryArchives("", "", "2024-01-01", "2024-12-31", "", "", "二"), 0));

        // The last argument picks the record by id. The new date moves it out of 2024, so it is
        // found again with a 2025 range and 三期.
        Assert.Equal(1, _dla.UpdateArchives("财务", "合同", "2025-01-05", "王五", "采购", "三期", "a2.doc", 1));
        DataRow row = _dla.QueryArchives("", "", "2025-01-01", "2025-12-31", "", "", "三期").Tables[0].Rows[0];
        Assert.Equal("a2.doc", row["附件名称"]);
        Assert.Equal(1, _dla.DeleteArchives(1));
        Assert.Equal(new object[] { 2L, 3L }, Column(_dla.QueryArchives("", "", "2000-01-01", "2099-12-31", "", "", ""), 0));
    }

    [Fact]
    public void PhotosAreAddedQueriedByEachFilterUpdatedAndDeleted()
    {
        Assert.Equal(1, _dla.Photos("财务", "2024-01-05", "王五", "年会", "一期", "a.jpg", 1));
        _dla.Photos("人事", "2024-03-01", "赵六", "团建", "二期", "b.jpg", 1);
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryPhotos("人事", "2024-01-01", "2024-12-31", "", "", ""), 0));
        Assert.Equal(new object[] { 1L }, Column(_dla.QueryPhotos("", "2024-01-01", "2024-02-01", "", "", ""), 0));
        Assert.Equal(new object[] { 1L }, Column(_dla.QueryPhotos("", "2024-01-01", "2024-12-31", "王", "", ""), 0));
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryPhotos("", "2024-01-01", "2024-12-31", "", "团", ""), 0));
        Assert.Equal(new object[] { 1L }, Column(_dla.QueryPhotos("", "2024-01-01", "2024-12-31", "", "", "一"), 0));

        Assert.Equal(1, _dla.UpdatePhotos("财务", "2024-01-06", "王八", "年会", "一期", "a2.jpg", 1));
        // Photos have no type column, so the attachment name is column 6 here and column 7 for
        // word archives.
        Assert.Equal(new object[] { "a2.jpg" }, Column(_dla.QueryPhotos("", "2024-01-01", "2024-12-31", "王八", "", ""), 6));
        Assert.Equal(1, _dla.DeletePhotos(1));
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryPhotos("", "2000-01-01", "2099-12-31", "", "", ""), 0));
    }

    [Fact]
    public void WordArchivesAreAddedQueriedByEachFilterUpdatedAndDeleted()
    {
        Assert.Equal(1, _dla.WordArchives("财务", "合同", "2024-01-05", "王五", "采购", "一期", "a.doc", 1));
        _dla.WordArchives("人事", "报告", "2024-03-01", "赵六", "招聘", "二期", "b.doc", 1);
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryWordArchives("人事", "", "2024-01-01", "2024-12-31", "", "", ""), 0));
        Assert.Equal(new object[] { 1L }, Column(_dla.QueryWordArchives("", "合同", "2024-01-01", "2024-12-31", "", "", ""), 0));
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryWordArchives("", "", "2024-02-01", "2024-12-31", "", "", ""), 0));
        // Filters combine: name, subject and batch must all match, leaving record 2.
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryWordArchives("", "", "2024-01-01", "2024-12-31", "赵", "招", "二"), 0));

        Assert.Equal(1, _dla.UpdateWordArchives("财务", "合同", "2024-01-05", "王五", "采购", "一期", "a2.doc", 1));
        Assert.Equal(new object[] { "a2.doc" }, Column(_dla.QueryWordArchives("", "合同", "2024-01-01", "2024-12-31", "", "", ""), 7));
        Assert.Equal(1, _dla.DeleteWordArchives(1));
        Assert.Equal(new object[] { 2L }, Column(_dla.QueryWordArchives("", "", "2000-01-01", "2099-12-31", "", "", ""), 0));
    }

    [Fact]
    public void DataAccessRunsSqlWithAndWithoutParametersAndQuotes()
    {
        Assert.True(_data.ConnectTest());
        // SQLQC quotes a string and adds a comma, while SQLQ quotes without one. The apostrophe is
        // escaped, since O'Brien is read back intact below.
        Assert.Equal(1, _data.ExecutiveSql("INSERT INTO Users (UserName, LoginNo) VALUES (" + _data.SQLQC("O'Brien") + _data.SQLQ("ob") + ")"));
        // Parameters bind to ? by position, and their @ names are not matched to anything.
        Assert.Equal(1, _data.ExecutiveSql("UPDATE Users SET LoginPassword = ? WHERE LoginNo = ?", new OleDbParameter("@p", "pw"), new OleDbParameter("@n", "ob")));
        Assert.Equal("O'Brien", _data.QuerySql("SELECT UserName FROM Users WHERE UserId = " + _data.SQLQ(1)).Tables[0].Rows[0][0]);
        Assert.Equal("pw", _data.QuerySql("SELECT LoginPassword FROM Users WHERE UserName = ?", new OleDbParameter("@u", "O'Brien")).Tables[0].Rows[0][0]);
        Assert.Equal("1,", _data.SQLQC(1));
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            // Under de-DE, whose decimal separator is a comma, the float still prints with a
            // point, so the SQL text does not depend on the culture.
            Assert.Equal("1.5,", _data.SQLQC(1.5f));
        }
        finally
        {
            // Restores the culture so later tests on this thread are unaffected.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void DataAccessReportsRefusedSqlInChineseAndRollsBack()
    {
        // Failures come back as a plain Exception. Its message starts with a fixed Chinese heading
        // for the kind of call (query, update, connect), followed by the database's error text,
        // which names the table.
        Exception e = Assert.Throws<Exception>(() => _data.QuerySql("SELECT * FROM NoSuchTable"));
        Assert.StartsWith("查询数据库失败!\r\n错误信息:", e.Message);
        Assert.Contains("NoSuchTable", e.Message);
        e = Assert.Throws<Exception>(() => _data.QuerySql("SELECT * FROM NoSuchTable WHERE x = ?", new OleDbParameter("@x", 1)));
        Assert.StartsWith("查询数据库失败!", e.Message);
        e = Assert.Throws<Exception>(() => _data.ExecutiveSql("INSERT INTO Users (UserName) VALUES ('a'); INSERT INTO NoSuchTable VALUES (1)"));
        Assert.StartsWith("更新数据库失败.\r\n错误信息:", e.Message);
        // The first INSERT ran before the second failed, yet Users is empty: the batch ran as one
        // transaction and was rolled back.
        Assert.Equal(0, _data.QuerySql("SELECT * FROM Users").Tables[0].Rows.Count);
        e = Assert.Throws<Exception>(() => _data.ExecutiveSql("DELETE FROM NoSuchTable WHERE x = ?", new OleDbParameter("@x", 1)));
        Assert.StartsWith("更新数据库失败.", e.Message);
        // A catalog inside a folder that doesn't exist can't be opened, and ConnectTest throws
        // instead of returning false.
        e = Assert.Throws<Exception>(() => new DataAccess("Provider=SQLOLEDB;Initial Catalog=no/such/folder/db").ConnectTest());
        Assert.StartsWith("连接数据库失败!\r\n错误信息:", e.Message);
    }
}
