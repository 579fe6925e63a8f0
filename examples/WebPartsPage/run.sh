#!/usr/bin/env bash
# Serves the web parts example: builds ObviRo.WebParts and the ASP.NET host, lays the site out the
# way SharePoint deploys the solution (bin, _CONTROLTEMPLATES/15, _Layouts/15), names the stand-in's
# farm (farm.xml, or the file DM_SHAREPOINT_FARM names: its site must be http://localhost:$PORT) and
# serves it on http://localhost:$PORT/. The host is stubs/AspNetHost (this system's xsp4 can't start
# on Mono 6.8).
# Settings: PORT (8090), SITE (site folder, $DM_OUT/site/WebPartsPage), BIN (the bin folder holding
# ObviRo.WebParts/ and AspNetHost/, $DM_OUT/bin), NOBUILD=1 skips the builds.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
out=${DM_OUT:-$root/out}
port=${PORT:-8090}
site=${SITE:-$out/site/WebPartsPage}
bin=${BIN:-$out/bin}
src=$root/ObviRo.WebParts/src

if [ -z "${NOBUILD:-}" ]; then
    dotnet build "$root/ObviRo.WebParts/ObviRo.WebParts.csproj" -nologo -v q
    dotnet build "$root/stubs/AspNetHost/AspNetHost.csproj" -nologo -v q
fi
rm -rf "$site"
mkdir -p "$site/bin" "$site/_Layouts/15/BrabefenSPDM_Dashboard" "$site/_CONTROLTEMPLATES/15/ObviRo/WebParts"
cp "$bin"/ObviRo.WebParts/*.dll "$bin"/AspNetHost/AspNetHost.exe "$site/bin/"
for part in FarmOverview FarmCurrentAlerts AlertList ServerList CSConfiguration; do
    mkdir -p "$site/_CONTROLTEMPLATES/15/BrabefenWeb2013.WebParts/$part"
    cp "$src/$part"/*.ascx "$site/_CONTROLTEMPLATES/15/BrabefenWeb2013.WebParts/$part/"
done
cp "$src/ControlTemplates/ObviRo/WebParts/LeftSideNavigation.ascx" "$site/_CONTROLTEMPLATES/15/ObviRo/WebParts/"
cp "$src/Layouts/AboutUs.aspx" "$site/_Layouts/15/"
cp "$here/CSConfiguration.aspx" "$site/_Layouts/15/BrabefenSPDM_Dashboard/"
cp "$here/Default.aspx" "$here/Feature.aspx" "$here/Global.asax" "$here/web.config" "$site/"
sed "s/@PORT@/$port/g" "$here/farm.xml" > "$site/farm.xml"

export DM_SHAREPOINT_FARM=${DM_SHAREPOINT_FARM:-$site/farm.xml} MONO_IOMAP=all
exec mono "$site/bin/AspNetHost.exe" --port "$port" --root "$site"
