namespace Unmined.WpfApp.Views.Browser
{
    public interface IRegisteredFolder
    {
        string DisplayName { set; get; }
        string PathName { get; set; }
    }
}
