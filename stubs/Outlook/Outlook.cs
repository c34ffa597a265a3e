// Stand-in for Outlook's interop assembly (Microsoft.Office.Interop.Outlook), used only where that
// package can't be had, so that src/ builds off Windows. Outlook is a host program and is not rebuilt:
// this holds, as interfaces, just the types and members that src/ calls.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlSaveAsType
    {
        olMSG = 3
    }

    public interface Application
    {
        NameSpace Session { get; }
        NameSpace GetNamespace(string Type);
        object CreateItem(OlItemType ItemType);
    }

    public interface NameSpace
    {
        Folders Folders { get; }
        object OpenSharedItem(string Path);
    }

    public interface Folder
    {
        string Name { get; }
        Folders Folders { get; }
    }

    public interface Folders : IEnumerable
    {
        Folder this[string Name] { get; }
    }

    public interface MailItem
    {
        string To { get; set; }
        string CC { get; set; }
        string Subject { get; set; }
        string HTMLBody { get; set; }
        void SaveAs(string Path, object Type);
        object Move(Folder DestFldr);
        void Save();
    }
}
