using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RuleEngine;
using Xunit;

/// <summary>
/// Form1 reads Documents/ and writes Images/ under Application.StartupPath, which under the
/// test host is the host's own folder: the shipped files that the build copied beside the tests
/// are put there first, and one Form1 loads them for every test of the collection.
/// </summary>
public class Knowledge : IDisposable
{
    public Form1 Form;
    readonly bool copied;

    public Knowledge()
    {
        string here = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        copied = Path.GetFullPath(here) != Path.GetFullPath(Application.StartupPath);
        if (copied)
        {
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Documents"));
            foreach (string f in Directory.GetFiles(Path.Combine(here, "Documents")))
                File.Copy(f, Path.Combine(Application.StartupPath, "Documents", Path.GetFileName(f)), true);
        }
        Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Images"));
        Form = new Form1();
        Call(Form, "Initialize");
    }

    public static object Call(Form1 form, string name, params object[] args)
    {
        return typeof(Form1).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
    }

    public static Button Button(Form1 form)
    {
        return (Button)typeof(Form1).GetField("button1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    public void Dispose()
    {
        Form.Dispose();
        if (!copied) return;
        Directory.Delete(Path.Combine(Application.StartupPath, "Documents"), true);
        Directory.Delete(Path.Combine(Application.StartupPath, "Images"), true);
    }
}

[CollectionDefinition("Knowledge")]
public class KnowledgeCollection : ICollectionFixture<Knowledge> { }
