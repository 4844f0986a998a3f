/*
 * Checks two things through the web project's own types. The installer must stop with an
 * InstallException when no target site is passed, and must fail because IIS is absent once site,
 * virtual directory and path are given. Connection strings must survive an encrypt and decrypt
 * round trip, and web.config must hold the main and archive catalogs in that encrypted form.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using WebConfiguration;
using Xunit;

public class InstallerTests
{
    [Fact]
    public void Install_StopsOnMissingParametersAndWithoutIIS()
    {
        WebInstaller installer = new WebInstaller();
        // With only the virtual directory given, Install must stop at the missing site before
        // anything else.
        installer.Context = new InstallContext(null, new[] { "targetvdir=iERP" });
        Assert.Equal("IIS Site Name Not Specified!", Assert.Throws<InstallException>(() => installer.Install(new Hashtable())).Message);
        // The context is replaced, not amended, so this second Install sees all three parameters
        // and gets past the site-name check. Assert.Throws matches the exact type, so this failure
        // must be a plain Exception rather than an InstallException.
        installer.Context = new InstallContext(null, new[] { "targetsite=/LM/W3SVC/1", "targetvdir=iERP", "filePath2=iERP" });
        Assert.Equal("IIS Is Not Installed", Assert.Throws<Exception>(() => installer.Install(new Hashtable())).Message);
    }
}

public class ConnectionStringTests
{
    [Fact]
    public void WebConfig_HoldsConnectionStringsAsTheInstallerEncryptsThem()
    {
        string made = "User Id=sa;Data Source=127.0.0.1,1433;persist security info=True;initial catalog=iERP;password=iERP;Max Pool Size=1000;Connect Timeout=30;";
        Assert.Equal(made, Cryptography.Decrypt(Cryptography.Encrypt(made)));
        // ConnectionString decrypts the value stored in web.config, so these checks fail if either
        // entry was written under another key or left as plain text.
        Assert.Contains("Initial Catalog=iERP;", Site.ConnectionString("ConnectionString"));
        Assert.Contains("Initial Catalog=iERP_Archive;", Site.ConnectionString("ConnectionString1"));
    }
}
