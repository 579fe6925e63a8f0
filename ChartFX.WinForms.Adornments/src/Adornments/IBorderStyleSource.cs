/*
 * Internal disposable contract for a named source with a level that can test names, reset, format
 * entries under FillFlags and derive another source by name.
 */
namespace ChartFX.WinForms.Adornments
{
    using System;

    internal interface IBorderStyleSource : IDisposable
    {
        int GetLevel();
        string GetName();
        bool Contains(string name);
        void Reset();
        string Format(string category, string name, string value, FillFlags flags);
        IBorderStyleSource Derive(string name);
    }
}
