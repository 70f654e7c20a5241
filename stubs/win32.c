/* Stand-in for the two Windows API calls in src/Program.cs, which this machine lacks:
   SetProcessDPIAware (user32.dll) and AttachConsole (kernel32.dll). Both only say they worked. */
int SetProcessDPIAware(void) { return 1; }
int AttachConsole(int dwProcessId) { return 1; }
