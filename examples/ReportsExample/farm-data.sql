-- Example farm data for the reports: two farms (901 with three servers, three web applications,
-- pages, alerts and a week of samples; 902 small), loaded over rows of an earlier load. Ids from
-- 900 up (farm 999 and page 999 stay empty: the "no data" case). Sample times are relative to now (UTC).
DELETE FROM SPCustomReportMetric WHERE CustomReportID >= 900;
DELETE FROM SPCustomReport WHERE CustomReportID >= 900;
DELETE FROM SPDocumentComposition WHERE SiteCollectionID >= 9000;
DELETE FROM SPWebStats WHERE SPWebID >= 9000;
DELETE FROM SPWeb WHERE SPWebID >= 9000;
DELETE FROM SPSiteCollection WHERE SiteCollectionID >= 9000;
DELETE FROM SPDatabaseFile WHERE SPDatabaseID >= 9000;
DELETE FROM SPDatabase WHERE SPDatabaseID >= 9000;
DELETE FROM SPSQLInstance WHERE SPSQLInstanceID >= 9000;
DELETE FROM SPWebApplication WHERE SPFarmID >= 900;
DELETE FROM SPAlert WHERE SPFarmID >= 900;
DELETE FROM SPMetricThreshold WHERE MetricID = 31013 AND (SPMonitoredPageID >= 9000 OR (SPMonitoredPageID IS NULL AND WarningThreshold = 2000 AND CriticalThreshold = 5000));
DELETE FROM SPPageCapture WHERE SPMonitoredPageID >= 9000;
DELETE FROM SPMetricData WHERE SPServerID >= 9000;
DELETE FROM SPServerStats WHERE SPServerID >= 9000;
DELETE FROM SPMonitoredPage WHERE SPMonitoredPageID >= 9000;
DELETE FROM SPServer WHERE SPServerID >= 9000;
DELETE FROM SPFarm WHERE SPFarmID >= 900;

INSERT INTO SPFarm (SPFarmID, SPID, FarmName, FarmNameFriendly, Active, SharePointProduct, SharePointVersion, SharePointBuild) VALUES
 (901, '7d1f0c3e-5a2b-4c8d-9e1f-000000000901', 'SharePoint_Config', 'Contoso Production', true, 'SharePoint Server 2016', '16.0', '16.0.4351.1000'),
 (902, '7d1f0c3e-5a2b-4c8d-9e1f-000000000902', 'SharePoint_Config_Staging', 'Contoso Staging', true, NULL, NULL, NULL);

INSERT INTO SPServer (SPServerID, SPFarmID, ServerName, Role, IsWFE) VALUES
 (9001, 901, 'SP-WFE1', 'WebFrontEnd', true),
 (9002, 901, 'SP-WFE2', 'WebFrontEnd', true),
 (9003, 901, 'SP-APP1', 'Application', false),
 (9011, 902, 'STG-SP1', 'SingleServer', true);

-- Hourly server samples for the last 7 days; each server has its own level.
INSERT INTO SPServerStats (SPServerID, UTCCollectionDateTime, ProcessorTimePercent, DiskTimePercent, OSMemoryUsagePercent, OSAvailableMemoryInKilobytes, OSTotalPhysicalMemoryInKilobytes)
SELECT s.id, t, s.cpu + 10 * sin(extract(hour FROM t) / 24.0 * 2 * pi()), s.disk + (extract(hour FROM t)::int % 5), s.mem, (100 - s.mem) / 100.0 * 16777216, 16777216
FROM (VALUES (9001, 35.0, 12.0, 62.0), (9002, 55.0, 8.0, 71.0), (9003, 20.0, 30.0, 48.0), (9011, 10.0, 5.0, 40.0)) AS s(id, cpu, disk, mem),
     generate_series(date_trunc('hour', now() AT TIME ZONE 'utc') - interval '7 days', date_trunc('hour', now() AT TIME ZONE 'utc') - interval '1 hour', interval '1 hour') AS t;

-- Hourly counter samples for the last 2 days (processor, memory, ASP.NET and web service counters).
INSERT INTO SPMetricData (SPServerID, MetricID, UTCCollectionDateTime, CookedValue)
SELECT s.id, m.id, t, m.base * s.load + (extract(hour FROM t)::int % 4)
FROM (VALUES (9001, 1.0), (9002, 1.5), (9003, 0.5), (9011, 0.3)) AS s(id, load),
     (VALUES (1, 30.0), (2, 2.0), (3, 4096.0), (4, 45.0), (5, 20.0), (11, 3.0), (12, 150.0), (13, 40.0), (14, 120.0)) AS m(id, base),
     generate_series(date_trunc('hour', now() AT TIME ZONE 'utc') - interval '2 days', date_trunc('hour', now() AT TIME ZONE 'utc') - interval '1 hour', interval '1 hour') AS t;

INSERT INTO SPMonitoredPage (SPMonitoredPageID, SPFarmID, PageURL, PageTitle, Active, MonitorLoadTime, MonitorAvailability, MonitorComponents, UseAlternateCredentials, CollectionIntervalMinutes, RetryCount, ServerIDs) VALUES
 (9001, 901, 'http://portal.contoso.com/default.aspx', 'Portal Home', true, true, true, true, false, 5, 2, NULL),
 (9002, 901, 'http://portal.contoso.com/search/results.aspx', 'Search Results', true, true, true, true, false, 10, 2, '{9001,9002}'),
 (9003, 901, 'http://teams.contoso.com/default.aspx', 'Team Sites', true, true, true, false, false, 5, 2, '{9001}'),
 (9011, 902, 'http://staging.contoso.com/default.aspx', 'Staging Home', true, true, true, false, false, 15, 2, NULL);

-- Page loads every hour for 2 days from each server that loads the page: every 7th load of
-- Search Results on SP-WFE2 fails. The latest loads are set apart below.
INSERT INTO SPPageCapture (SPMonitoredPageID, SPServerID, UTCCollectionDateTime, LoadTime, PageLoadSucceeded, HttpResponseCode, HttpResponseText)
SELECT p.page, p.server, t, p.base + (extract(hour FROM t)::int % 6) * 50,
       NOT (p.page = 9002 AND p.server = 9002 AND extract(hour FROM t)::int % 7 = 0),
       CASE WHEN p.page = 9002 AND p.server = 9002 AND extract(hour FROM t)::int % 7 = 0 THEN 503 ELSE 200 END,
       CASE WHEN p.page = 9002 AND p.server = 9002 AND extract(hour FROM t)::int % 7 = 0 THEN 'Service Unavailable' ELSE 'OK' END
FROM (VALUES (9001, 9001, 900), (9001, 9002, 1400), (9002, 9001, 1800), (9002, 9002, 2500), (9003, 9001, 600)) AS p(page, server, base),
     generate_series(date_trunc('hour', now() AT TIME ZONE 'utc') - interval '2 days', date_trunc('hour', now() AT TIME ZONE 'utc') - interval '2 hours', interval '1 hour') AS t;
-- The latest loads: Portal Home 1200 ms (OK) on SP-WFE1 and 2600 ms (WARNING) on SP-WFE2; Search
-- Results 3500 ms on SP-WFE1 (CRITICAL by its own thresholds) and a failed load on SP-WFE2;
-- Team Sites 800 ms. SP-APP1 and STG-SP1 never loaded their pages (N/A).
INSERT INTO SPPageCapture (SPMonitoredPageID, SPServerID, UTCCollectionDateTime, LoadTime, PageLoadSucceeded, HttpResponseCode, HttpResponseText)
SELECT page, server, date_trunc('hour', now() AT TIME ZONE 'utc') - interval '10 minutes', load, ok, code, text
FROM (VALUES (9001, 9001, 1200, true, 200, 'OK'), (9001, 9002, 2600, true, 200, 'OK'), (9002, 9001, 3500, true, 200, 'OK'),
             (9002, 9002, 30000, false, 500, 'Internal Server Error'), (9003, 9001, 800, true, 200, 'OK')) AS c(page, server, load, ok, code, text);

-- Page load time thresholds (metric 31013): the default for every page, and Search Results' own.
INSERT INTO SPMetricThreshold (MetricID, SPMonitoredPageID, SPServerID, WarningThreshold, CriticalThreshold) VALUES
 (31013, NULL, NULL, 2000, 5000),
 (31013, 9002, NULL, 1000, 3000);

INSERT INTO SPAlert (SPFarmID, SPServerID, SPMonitoredPageID, AlertSource, MetricID, Severity, Summary, Value, UTCOccurrenceDateTime, Active, UTCClearedDateTime) VALUES
 (901, 9002, NULL, 'Server', 1, 2, 'CPU Utilization above 90 %', 93.5, now() AT TIME ZONE 'utc' - interval '3 hours', true, NULL),
 (901, 9002, NULL, 'Server', 3, 1, 'Available Memory below 1024 MB', 812, now() AT TIME ZONE 'utc' - interval '5 hours', true, NULL),
 (901, 9003, NULL, 'Server', 7, 1, 'Disk Queue Length above 2', 2.7, now() AT TIME ZONE 'utc' - interval '2 days', false, now() AT TIME ZONE 'utc' - interval '47 hours'),
 (901, 9001, NULL, 'Server', 1, 1, 'CPU Utilization above 75 %', 78.1, now() AT TIME ZONE 'utc' - interval '4 days', false, now() AT TIME ZONE 'utc' - interval '95 hours'),
 (901, 9002, 9002, 'Page', 31013, 2, 'Search Results failed to load (HTTP 500)', 30000, now() AT TIME ZONE 'utc' - interval '10 minutes', true, NULL),
 (901, 9001, 9001, 'Page', 31013, 1, 'Portal Home loaded in 2600 ms', 2600, now() AT TIME ZONE 'utc' - interval '1 day', false, now() AT TIME ZONE 'utc' - interval '23 hours'),
 (901, 9001, 9002, 'Page', 31013, 1, 'Search Results loaded in 1450 ms', 1450, now() AT TIME ZONE 'utc' - interval '6 hours', true, NULL),
 (901, NULL, NULL, 'ContentSummary', 0, 1, 'Content database WSS_Content_Teams above 80 % of its size limit', 82, now() AT TIME ZONE 'utc' - interval '2 hours', true, NULL),
 (901, NULL, NULL, 'ContentSummary', 0, 2, 'Site collection http://teams.contoso.com/sites/eng over quota', 105, now() AT TIME ZONE 'utc' - interval '3 days', false, now() AT TIME ZONE 'utc' - interval '2 days'),
 (902, 9011, NULL, 'Server', 1, 1, 'CPU Utilization above 75 %', 76, now() AT TIME ZONE 'utc' - interval '1 day', false, now() AT TIME ZONE 'utc' - interval '20 hours');

INSERT INTO SPWebApplication (WebAppID, SPFarmID, WebAppName, RootURL, Created) VALUES
 ('1b2e3c4d-0000-4000-8000-000000000001', 901, 'Portal', 'http://portal.contoso.com/', '2016-03-01 09:30:00'),
 ('1b2e3c4d-0000-4000-8000-000000000002', 901, 'Teams', 'http://teams.contoso.com/', '2017-06-15 14:00:00'),
 ('1b2e3c4d-0000-4000-8000-000000000003', 901, 'My Sites', 'http://my.contoso.com/', NULL),
 ('1b2e3c4d-0000-4000-8000-000000000011', 902, 'Staging', 'http://staging.contoso.com/', '2018-01-10 08:00:00');

INSERT INTO SPSQLInstance (SPSQLInstanceID, SPFarmID, InstanceName, AliasName, Version, Edition) VALUES
 (9001, 901, 'SQL01\SHAREPOINT', 'SPSQL', '13.0.5026.0', 'Enterprise Edition (64-bit)'),
 (9002, 901, 'SQL02', NULL, '13.0.5026.0', 'Standard Edition (64-bit)'),
 (9011, 902, 'STGSQL', 'STGSQL', '14.0.1000.169', 'Developer Edition (64-bit)');

INSERT INTO SPDatabase (SPDatabaseID, SPFarmID, SPSQLInstanceID, DatabaseName, DatabaseType, WebAppID) VALUES
 (9001, 901, 9001, 'SharePoint_Config', 'Config', NULL),
 (9002, 901, 9001, 'WSS_Content_Portal', 'Content', '1b2e3c4d-0000-4000-8000-000000000001'),
 (9003, 901, 9001, 'WSS_Content_Teams', 'Content', '1b2e3c4d-0000-4000-8000-000000000002'),
 (9004, 901, 9002, 'WSS_Content_Teams2', 'Content', '1b2e3c4d-0000-4000-8000-000000000002'),
 (9005, 901, 9002, 'Search_Service_DB', 'Service', NULL),
 (9011, 902, 9011, 'WSS_Content_Staging', 'Content', '1b2e3c4d-0000-4000-8000-000000000011');

-- A data and a log file per database, sized once a day over the last 7 days; content grows each day.
INSERT INTO SPDatabaseFile (SPDatabaseID, LogicalName, PhysicalName, FileType, SizeMB, UTCCollectionDateTime)
SELECT d.id, d.name || f.suffix, 'D:\SQLData\' || d.name || f.ext, f.type, d.mb * f.share + d.growth * f.share * day, now() AT TIME ZONE 'utc' - (7 - day) * interval '1 day' - interval '2 hours'
FROM (VALUES (9001, 'SharePoint_Config', 512.0, 0.0), (9002, 'WSS_Content_Portal', 20480.0, 150.0), (9003, 'WSS_Content_Teams', 40960.0, 400.0),
             (9004, 'WSS_Content_Teams2', 10240.0, 50.0), (9005, 'Search_Service_DB', 4096.0, 10.0), (9011, 'WSS_Content_Staging', 2048.0, 5.0)) AS d(id, name, mb, growth),
     (VALUES ('', '.mdf', 'Data', 1.0), ('_log', '_log.ldf', 'Log', 0.25)) AS f(suffix, ext, type, share),
     generate_series(1, 7) AS day;

INSERT INTO SPSiteCollection (SiteCollectionID, WebAppID, SPDatabaseID, URL, Title) VALUES
 (9001, '1b2e3c4d-0000-4000-8000-000000000001', 9002, 'http://portal.contoso.com/', 'Contoso Portal'),
 (9002, '1b2e3c4d-0000-4000-8000-000000000001', 9002, 'http://portal.contoso.com/sites/hr', 'Human Resources'),
 (9003, '1b2e3c4d-0000-4000-8000-000000000002', 9003, 'http://teams.contoso.com/', 'Teams'),
 (9004, '1b2e3c4d-0000-4000-8000-000000000002', 9004, 'http://teams.contoso.com/sites/eng', 'Engineering'),
 (9011, '1b2e3c4d-0000-4000-8000-000000000011', 9011, 'http://staging.contoso.com/', 'Staging');

INSERT INTO SPWeb (SPWebID, SiteCollectionID, URL, Title) VALUES
 (9001, 9001, 'http://portal.contoso.com/', 'Contoso Portal'),
 (9002, 9001, 'http://portal.contoso.com/news', 'News'),
 (9003, 9002, 'http://portal.contoso.com/sites/hr', 'Human Resources'),
 (9004, 9003, 'http://teams.contoso.com/', 'Teams'),
 (9005, 9003, 'http://teams.contoso.com/projects', 'Projects'),
 (9006, 9004, 'http://teams.contoso.com/sites/eng', 'Engineering'),
 (9007, 9004, 'http://teams.contoso.com/sites/eng/specs', 'Specifications'),
 (9011, 9011, 'http://staging.contoso.com/', 'Staging');

-- Each web sampled once a day over the last 7 days, growing by its own amount.
INSERT INTO SPWebStats (SPWebID, UTCCollectionDateTime, StorageUsedMB, ListCount, DocumentCount)
SELECT w.id, now() AT TIME ZONE 'utc' - (7 - day) * interval '1 day' - interval '1 hour', w.mb + w.growth * day, w.lists, w.docs + w.newdocs * day
FROM (VALUES (9001, 1200.0, 5.0, 40, 3000, 10), (9002, 800.0, 20.0, 12, 1500, 25), (9003, 450.0, 2.0, 18, 900, 3), (9004, 5200.0, 60.0, 55, 12000, 80),
             (9005, 3100.0, 45.0, 30, 7000, 60), (9006, 2600.0, 90.0, 25, 5000, 120), (9007, 700.0, 5.0, 8, 1200, 4), (9011, 300.0, 1.0, 10, 400, 1)) AS w(id, mb, growth, lists, docs, newdocs),
     generate_series(1, 7) AS day;

INSERT INTO SPDocumentComposition (SiteCollectionID, FileExtension, DocumentCount, TotalSizeMB) VALUES
 (9001, 'docx', 1800, 420.5), (9001, 'pdf', 950, 610.0), (9001, 'aspx', 400, 12.3),
 (9002, 'docx', 600, 140.0), (9002, 'xlsx', 320, 95.2),
 (9003, 'docx', 7000, 2100.0), (9003, 'xlsx', 3500, 1800.0), (9003, 'pptx', 1200, 2400.0),
 (9004, 'pdf', 2500, 1900.0), (9004, 'dwg', 900, 2600.0),
 (9011, 'docx', 300, 80.0);

-- A custom (not builtin) report of the front ends' load.
INSERT INTO SPCustomReport (CustomReportID, Name, Builtin) VALUES (901, 'Front End Load', false);
INSERT INTO SPCustomReportMetric (CustomReportID, MetricID) VALUES (901, 1), (901, 13);
