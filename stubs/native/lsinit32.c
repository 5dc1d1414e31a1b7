/* Stand-in for lsinit32.dll, the network licence server's network-system initialiser, whose one
   export the installer (003 Lsinit32.cs) calls after loading it from the server's folder. Built as
   lsinit32.dll next to VcLicenseServerAccess.dll; there is no network system here to set up, so it
   reports success (the installer ignores the result). */
int sntlInitNetworkSystem(void)
{
    return 0;
}
