/*
 * Declares read-only version details for an assembly: its name, full version text, label and
 * Version.
 */
using System;

namespace Galsabex.Payments.VTS.R100.Common.Versioning
{
    public interface IAssemblyVersion
    {
        string Name { get; }

        string FullVersion { get; }

        string Label { get; }

        Version Version { get; }
    }
}
