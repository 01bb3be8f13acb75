// Stand-in for NetFwTypeLib, the Windows Firewall COM type library (FirewallAPI.dll), which no
// package registry serves and Mono cannot activate. It holds only the interfaces and enum members
// that AppFirewallException uses; on Windows the real interop assembly takes its place.
namespace NetFwTypeLib
{
    public enum NET_FW_ACTION_ { NET_FW_ACTION_BLOCK = 0, NET_FW_ACTION_ALLOW = 1 }

    public enum NET_FW_RULE_DIRECTION_ { NET_FW_RULE_DIR_IN = 1, NET_FW_RULE_DIR_OUT = 2 }

    public enum NET_FW_SCOPE_ { NET_FW_SCOPE_ALL = 0 }

    public interface INetFwRule2
    {
        string Name { get; set; }
        string ApplicationName { get; set; }
        string Description { get; set; }
        bool Enabled { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        int Profiles { get; set; }
    }

    public interface INetFwRules
    {
        void Add(INetFwRule2 rule);
        void Remove(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }

    public interface INetFwAuthorizedApplication
    {
        string Name { get; set; }
        string ProcessImageFileName { get; set; }
        bool Enabled { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
    }

    public interface INetFwAuthorizedApplications
    {
        void Add(INetFwAuthorizedApplication app);
        void Remove(string imageFileName);
    }

    public interface INetFwProfile
    {
        INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }
}
