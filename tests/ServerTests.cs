/*
 * Checks an in-process Server against the rules its listing and delivery are expected to keep.
 * Each guid registers once, and updates reach only the client whose guid they carry. Clients that
 * no longer answer are left out of the listing and skipped on delivery. Each Client constructed
 * with the server is expected to register itself.
 */
using System;
using System.Linq;
using NetLibrary;
using Xunit;

public class ServerTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test starts with an empty Server.
    /// </summary>
    readonly Server server = new Server();

    string[] Names()
    {
        return server.GetAllClients().Select(c => c.Name).ToArray();
    }

    // A client in a second AppDomain that is then unloaded no longer answers, as one whose process has gone.
    void RegisterGoneClient()
    {
        // Reusing this domain's setup lets the new domain load the library that holds Client.
        var domain = AppDomain.CreateDomain("gone", null, AppDomain.CurrentDomain.SetupInformation);
        domain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName, false, 0, null,
            new object[] { server, "gone", new DeadTime(1, 2), Guid.NewGuid() }, null, null);
        AppDomain.Unload(domain);
    }

    [Fact]
    public void RegistersEachGuidOnce()
    {
        var guid = Guid.NewGuid();
        new Client(server, "r1", new DeadTime(1, 2), guid);
        // The second registration with the same guid must throw and leave the first in place.
        Assert.ThrowsAny<Exception>(() => new Client(server, "r2", new DeadTime(1, 2), guid));
        Assert.Equal(new[] { "r1" }, Names());
    }

    [Fact]
    public void DeliversOnlyToTheAddressee()
    {
        var to = new Client(server, "to", new DeadTime(1, 2), Guid.NewGuid());
        var other = new Client(server, "other", new DeadTime(1, 2), Guid.NewGuid());
        MachineData got = null;
        RecieveMachineDataHandler handler = d => got = d;
        to.RecieveMachineData += handler;
        other.RecieveMachineData += d => Assert.Fail("update went to another client");

        server.SendMachineData(new MachineData("arm", true, to.guid, new DeadTime(9, 5)));
        Assert.Equal("arm", got.Name);
        Assert.True(got.isDead);
        Assert.Equal("9:5", got.TTL.ToString());

        // With its only handler removed, the client gets nothing but stays listed, so both names
        // remain.
        to.RecieveMachineData -= handler;
        got = null;
        server.SendMachineData(new MachineData("arm", false, to.guid, new DeadTime(9, 5)));
        Assert.Null(got);
        Assert.Equal(2, Names().Length);
    }

    [Fact]
    public void ListingDropsClientsThatNoLongerAnswer()
    {
        new Client(server, "live", new DeadTime(1, 2), Guid.NewGuid());
        RegisterGoneClient();
        Assert.Equal(new[] { "live" }, Names());
    }

    [Fact]
    public void DeliversPastAGoneClientAndDropsIt()
    {
        RegisterGoneClient();
        var live = new Client(server, "live", new DeadTime(1, 2), Guid.NewGuid());
        int got = 0;
        live.RecieveMachineData += d => got++;

        server.SendMachineData(new MachineData("arm", false, live.guid, new DeadTime(9, 5)));
        Assert.Equal(1, got);
        Assert.Equal(new[] { "live" }, Names());
    }
}
