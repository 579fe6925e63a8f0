#!/usr/bin/env bash
# Serves the example page on port 8093 with the stand-in farm of farm.xml:
#   examples/ComponentAnalysisPage/run.sh         (then: PageUtil -d -c http://localhost:8093/Default.aspx)
# Builds ComponentAnalysis and the ASP.NET host, copies the page and the assemblies it needs to
# $DM_OUT/site/ComponentAnalysisPage. The host is stubs/AspNetHost (this system's xsp4 can't start on Mono 6.8).
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
out=${DM_OUT:-$here/../../out}
dotnet build "$here/../../Melretro.SharePoint.DiagnosticManager.ComponentAnalysis/ComponentAnalysis.csproj" -nologo -v q
dotnet build "$here/../../stubs/AspNetHost/AspNetHost.csproj" -nologo -v q
site=$out/site/ComponentAnalysisPage
mkdir -p "$site/bin"
cp "$here"/Default.aspx "$here"/web.config "$here"/site.js "$here"/logo.gif "$site/"
cp "$out"/bin/ComponentAnalysis/{ComponentAnalysis,Microsoft.SharePoint,HtmlAgilityPack}.dll "$out"/bin/AspNetHost/AspNetHost.exe "$site/bin/"
export DM_SHAREPOINT_FARM=${DM_SHAREPOINT_FARM:-$here/farm.xml}
exec mono "$site/bin/AspNetHost.exe" --port "${PORT:-8093}" --root "$site"
