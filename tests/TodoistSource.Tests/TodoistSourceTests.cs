using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Pribedex.PrintableCal.Addins.CalendarSources.TodoistSource;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data;
using Todoist.Server;
using Xunit;

public class TodoistSourceTests : IDisposable
{
    private const string TOKEN = "right-token";
    private readonly TodoistServer _server;

    public TodoistSourceTests()
    {
        // Binding to port 0 lets the OS pick a free port, which is read and then released for the
        // server.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        _server = new TodoistServer(port, TOKEN, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "todoist-data.json"));
        Environment.SetEnvironmentVariable("TODOIST_BASE_ADDRESS", "http://127.0.0.1:" + port + "/");
    }

    public void Dispose()
    {
        _server.Dispose();
    }

    private static TodoistSource Source(string token)
    {
        // Project "101" is "Home" in the served data, as the dialog test's list shows.
        return new TodoistSource { ApiToken = token, CalendarId = "101", CalendarName = "Home", ItemPrefix = "T: ", ItemAppearance = DrawUtils.GetRandomAppearance() };
    }

    // Each test has its own range, so none reads another's 15-second item cache.
    [Fact]
    public void InitializeItemsKeepsTheProjectsLiveTasksInRangeUndatedAndOverdue()
    {
        var source = Source(TOKEN);
        string errors = "";

        // The expected items include a completed task, an undated one and an overdue one alongside
        // those due in February. Label ids come back as label names in Categories.
        Assert.True(source.InitializeItems(new DateTime(2020, 2, 1), new DateTime(2020, 3, 1), ref errors));

        Assert.Equal("", errors);
        Assert.Equal(new[] { "T: Buy paint", "T: Paid rent", "T: Call bank", "T: Old chores", "T: Someday" }, source.Items.Select(item => item.Title));
        var paint = source.Items[0];
        Assert.Equal(new[] { "errand", "phone" }, paint.Categories);
        Assert.True(paint.IsAllDay);
        Assert.Equal(new DateTime(2020, 2, 11), paint.EndDateTime);
        Assert.True(source.Items[1].IsCompleted);
        Assert.False(source.Items[2].IsAllDay);
        Assert.Equal(new DateTime(2020, 2, 12, 9, 30, 0), source.Items[2].StartDateTime);
    }

    [Fact]
    public void InitializeItemsWithARefusedTokenReportsTheCalendarAndFails()
    {
        var source = Source("wrong-token");
        // The leading text checks that new messages are appended after what errors already held.
        string errors = "before\r\n";
        // Another account's items, just fetched for the same range, are not reused.
        Assert.True(Source(TOKEN).InitializeItems(new DateTime(2021, 2, 1), new DateTime(2021, 3, 1), ref errors));

        Assert.False(source.InitializeItems(new DateTime(2021, 2, 1), new DateTime(2021, 3, 1), ref errors));

        Assert.StartsWith("before\r\nAn error was encountered while processing the calendar 'Home':\r\nTodoist refused the API token (401", errors);
        Assert.Empty(source.Items);
    }

    [Fact]
    public void AddDialogListsTheProjectsOfAnExistingAccount()
    {
        // The collection is created without settings.
        var sources = new CalendarCollection(null);
        var existing = Source(TOKEN);
        existing.DataLocation = "me@example.com";
        sources.Add(existing);
        var model = new AddTodoistSourceViewModel(sources);

        // Choosing an account by the DataLocation of an existing source copies that source's token
        // and loads its projects. Calendars[1] is "102 Work".
        model.SelectedAccountName = "me@example.com";
        model.Calendars[1].IsChecked = true;

        Assert.Equal(TOKEN, model.ApiToken);
        Assert.Equal(new[] { "101 Home", "102 Work" }, model.Calendars.Select(calendar => calendar.Id + " " + calendar.Name));
        Assert.Equal("Work", model.CheckedCalendars.Single().Name);
        Assert.Null(model.ErrorMessage);
    }

    [Fact]
    public void AddDialogShowsARefusedNewToken()
    {
        var model = new AddTodoistSourceViewModel(new CalendarCollection(null));

        // The token is checked as soon as it is set. A refusal leaves the dialog on AddNewAccount
        // with no projects.
        model.ApiToken = "wrong-token";

        Assert.Equal(AccountOption.AddNewAccount, model.AccountOption);
        Assert.StartsWith("Todoist refused the API token (401", model.ErrorMessage);
        Assert.Empty(model.Calendars);
    }
}
