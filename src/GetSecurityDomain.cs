/*
 * Delegate type that takes no arguments and returns a NitroDomainManager.
 */
using Nitro;

public delegate NitroDomainManager GetSecurityDomain();
