// Stand-in for SRDebugger, the in-game debug panel (the game's SROptions holds the options it shows): only the
// property-changed delegate the options raise.
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
