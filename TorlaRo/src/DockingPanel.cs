/*
 * Hosts a ModuleSocket as a non-top-level child form, filling its client area, and tracks docking,
 * full-screen, floating and visibility flags for it. The Name is rebuilt as "ModuleName.Id"
 * whenever either part changes, and CompareTo orders panels by Id. SetModuleSocket and
 * ReleaseModuleSocket move a socket in and out, while setting DockingState to NoModule disposes
 * the current socket. GetObjectData first pulls the plug-in's state into ModuleSettings, then
 * writes keys that the serialization constructor reads back with defaults. Clone builds a new
 * panel with a fresh socket unless the module is a singleton.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;


namespace Dalneza.FrontEnd.ClientStation
{
[Serializable]
internal class DockingPanel : Form, ISerializable, IComparable, ICloneable
{
/// <summary>
/// ReleaseModuleSocket writes this field directly so that the DockingState setter does not dispose
/// the socket it hands back.
/// </summary>
private State _dockingState = State.NoModule;
private int _id;
private string _moduleName;
private IContainer components;

public DockingPanel()
{
InitializeComponent();

Font = ClientStation.Shell.CurrentBaseFont;

// Being non-top-level lets the form be placed inside another control's Controls collection.
TopLevel = false;
AlwaysFloat = false;
FullScreen = false;
TopMost = false;
DockingState = State.NoModule;
CloseRequested = false;
}

public DockingPanel(ModuleSocket socket) : this()
{
DockingState = State.WithModule;
// ModuleName is assigned first and its setter sets Name to "X.0". Name is then overwritten with
// the plain module name "X".
Name = ModuleName = socket.ModuleItem.ModuleName;
SetModuleSocket(socket);
}

// to enable persistance
public DockingPanel(SerializationInfo info, StreamingContext c) : this()
{
var h = new SerializationHandler(info, c);

Name = h.GetValue("Name", "");
ModuleName = h.GetValue("ModuleName", "");
Id = h.GetValue("ID", 0);
// No socket has been added yet, so this setter call has nothing to dispose.
DockingState = h.GetValue("State", State.NoModule);
SingletonHolder = h.GetValue("SingletonHolder", false);
TopMost = h.GetValue("TopMost", false);
FullScreen = h.GetValue("FullScreen", false);
// The restore bounds and border style are written only for full-screen panels, so they are read
// back only in that case.
if (FullScreen)
{
LastRestoreBounds = h.GetValue("FullScreenRestoreBounds", new Rectangle());
LastFormBorderStyle = h.GetValue("FullScreenBorderStyle", FormBorderStyle.SizableToolWindow);
}

AlwaysFloat = h.GetValue("AlwaysFloat", false);
Hidden = h.GetValue("Hidden", false);
// GetObjectData always writes this key, but the value is ignored for panels without a module.
if (DockingState != State.NoModule)
{
ModuleSettings = h.GetValue("moduleSettings", (ModuleSettings)null);
}

// The value is stored inverted, so a missing key reads as false and yields true. For example, a
// stored false means true.
MinimizeWithApplication = !h.GetValue("MinimizeWithApplication", false);
}

#region Public Members


public bool CloseRequested { get; set; }

public State DockingState
{
get { return _dockingState; }
set
{
// The socket is looked up before the state changes, so it can be disposed when the new state is
// NoModule.
var s = GetModuleSocket();
_dockingState = value;
if (_dockingState == State.NoModule && s != null)
{
SuspendLayout();
s.Dispose();
Controls.Remove(s);
Controls.Clear();
ResumeLayout(true);
}
}
}

public int Id
{
get { return _id; }
set
{
_id = value;
// For example, ModuleName "Chart" with Id 3 gives the Name "Chart.3".
SetName();
}
}

public string ModuleName
{
get { return _moduleName; }
set
{
_moduleName = value;
SetName();
}
}

public bool TopMostWindow { get; set; } // when switching between full screen mode, plain window mode
public bool FullScreen { get; set; }
public FullScreenRestoreState FullScreenRestore { get; set; }
public Rectangle LastRestoreBounds { get; set; }
public FormBorderStyle LastFormBorderStyle { get; set; }
public bool AlwaysFloat { get; set; }
public bool MinimizeWithApplication { get; set; } // hide window and shutdown module when whole app minimize
public bool Hidden { get; set; } // true if user doesn't want see module

// if true docking panel will keep his module socket in the Actions.OnPanelHided handler even if module is singleton
public bool SingletonHolder { get; set; }

public ModuleSettings ModuleSettings { get; set; }

#endregion

protected override void Dispose(bool disposing)
{
if (disposing && components != null)
{
components.Dispose();
}
base.Dispose(disposing);
}

public ModuleSocket GetModuleSocket() { return (from c in Controls.OfType<ModuleSocket>() select c).FirstOrDefault(); }

public void SetModuleSocket(ModuleSocket socket)
{
SuspendLayout();

// Clear removes any previous socket without disposing it, so the caller that supplied it stays
// responsible for it.
Controls.Clear();

if (socket != null)
{
// The field is written directly, so Name is not rebuilt from the new module name.
_moduleName = socket.ModuleItem.ModuleName;
socket.Dock = DockStyle.Fill;
Controls.Add(socket);
socket.Show();
// A FloatingWithModule state is left as it is.
if (DockingState == State.NoModule || DockingState == State.Childless)
{
DockingState = State.WithModule;
}

// Mostly for testing purpose, check for defined ObjectAttributes of ModuleItem
// SingletonHolder will be alwayes true or always false during execution
SingletonHolder = socket.ModuleItem.CheckOA(ObjectAttributes.Singleton);
}

ResumeLayout(true);
}

public ModuleSocket ReleaseModuleSocket() { return ReleaseModuleSocket(false); }

public ModuleSocket ReleaseModuleSocket(bool keepAsSingleton)
{
var socket = GetModuleSocket();
if (socket != null)
{
// With keepAsSingleton, the state and SingletonHolder stay as they are, so the panel still counts
// as holding its module.
if (!keepAsSingleton)
{
_dockingState = State.NoModule;
SingletonHolder = false;
}
ModuleSettings = null;
SuspendLayout();
Controls.Remove(socket);
Controls.Clear();
ResumeLayout(true);
}
// Returns null when no socket is present. Otherwise the caller now owns the detached socket.
return socket;
}


/// <summary>
/// SetState pushes ModuleSettings into the plug-in, while GetState pulls the plug-in's current
/// state back into ModuleSettings.
/// </summary>
public void SetState() { var s = GetModuleSocket(); if (s != null) s.PlugIn.SetModuleState(ModuleSettings); }

public void GetState() { var s = GetModuleSocket(); if (s != null) ModuleSettings = s.PlugIn.GetModuleState(); }

protected override void OnParentChanged(EventArgs e)
{
var socket = GetModuleSocket();
// The plug-in is told only when the panel gains a parent, not when it is removed from one.
if (Parent != null && socket != null && socket.PlugIn != null)
{
socket.PlugIn.ParentHierarchyChanged();
}
}


private void SetName() { Name = ModuleName + "." + _id.ToString(CultureInfo.InvariantCulture); }

public void GetObjectData(SerializationInfo info, StreamingContext context)
{
// Refreshes ModuleSettings from the live plug-in so the saved settings match its current state.
GetState();

info.AddValue("Name", Name);
info.AddValue("ModuleName", ModuleName);
info.AddValue("ID", Id);
info.AddValue("State", DockingState);
info.AddValue("SingletonHolder", SingletonHolder);
info.AddValue("AlwaysFloat", AlwaysFloat);
info.AddValue("FullScreen", FullScreen);
if (FullScreen)
{
info.AddValue("FullScreenRestoreBounds", LastRestoreBounds);
info.AddValue("FullScreenBorderStyle", LastFormBorderStyle);
}

info.AddValue("TopMost", TopMost);
info.AddValue("Hidden", Hidden);

// If the settings cannot be added, the error is logged and the rest is still saved. Only critical
// exceptions propagate.
try { info.AddValue("moduleSettings", ModuleSettings); }
catch (Exception e)
{
ClientStation.Log.Error("Could not persist settings for module: " + ModuleName, e);
//In case of OutOfMemoryException, ThreadInterruptedException, ThreadAbortException, StackOverflowException
if (Util.IsCriticalException(e)) throw;
}

info.AddValue("MinimizeWithApplication", !MinimizeWithApplication); // !false if same as default
}


public int CompareTo(object obj)
{
var d = obj as DockingPanel;
if (d != null)
{
// The sign of the result gives the order. For example, Ids 2 and 5 give -3.
return Id - d.Id;
}
throw new ArgumentException("object is not a DockingPanel.");
}

// cloned does not mean it gets saved.
public object Clone()
{
DockingPanel panel;

ModuleSocket ms = GetModuleSocket();
ModuleItem mi;
// A non-singleton module gets a new socket that shares the ModuleItem and host. A singleton, or a
// panel with no socket, gets an empty panel, and its item is looked up by name.
if (ms != null && !ms.ModuleItem.CheckOA(ObjectAttributes.Singleton))
{
mi = ms.ModuleItem;
panel = new DockingPanel(new ModuleSocket(mi, ms.Host, Shell.Instance));
}
else
{
mi = ClientStation.Shell.Modules.GetModuleItem(ModuleName, true, null, true);
panel = new DockingPanel();
}

// Captures the source plug-in's state before copying it to the clone.
GetState();
panel.ModuleName = ModuleName;
panel.Id = Id;
panel.DockingState = DockingState;
panel.TopMostWindow = TopMostWindow;
panel.FullScreen = FullScreen;
panel.AlwaysFloat = AlwaysFloat;
panel.Hidden = Hidden;
panel.SingletonHolder = SingletonHolder;

// Settings are cloned and applied to the new plug-in only for non-singleton modules.
if (ModuleSettings != null && mi != null && !mi.CheckOA(ObjectAttributes.Singleton))
{
panel.ModuleSettings = (ModuleSettings)ModuleSettings.Clone();
panel.SetState();
}
return panel;
}

private void InitializeComponent()
{
SuspendLayout();
ClientSize = new Size(300, 300);
FormBorderStyle = FormBorderStyle.None;
Name = "DockingPanel";
ShowInTaskbar = false;
ResumeLayout(false);
}

// ReSharper disable once MemberCanBeInternal - used in persisting xml
[SuppressMessage("ReSharper", "UnusedMember.Global")]
public enum State
{
/// <summary>
/// These numeric values are what gets persisted under "State".
/// </summary>
WithModule = 1,
NoModule = 2,
FloatingWithModule = 3,
Childless = 4
}

// ReSharper disable once MemberCanBeInternal - used in persisting xml
[SuppressMessage("ReSharper", "UnusedMember.Global")]
public enum FullScreenRestoreState
{
None = 0,
Floating = 1,
Docked = 2,
Document = 3,
AutoHidden = 4
}
}
}
