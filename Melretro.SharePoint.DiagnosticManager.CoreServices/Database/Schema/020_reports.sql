-- The reports' data: servers and their samples, alerts, thresholds, page captures, content (web
-- applications, site collections, webs and their samples, document composition), the SQL Server
-- inventory, and the builtin and custom reports. Times are UTC; Severity 1 = warning, 2 = critical.
ALTER TABLE SPFarm ADD COLUMN IF NOT EXISTS SharePointProduct varchar(128);
ALTER TABLE SPFarm ADD COLUMN IF NOT EXISTS SharePointVersion varchar(64);
ALTER TABLE SPFarm ADD COLUMN IF NOT EXISTS SharePointBuild   varchar(64);

CREATE TABLE IF NOT EXISTS SPServer (
    SPServerID serial PRIMARY KEY,
    SPFarmID   int NOT NULL REFERENCES SPFarm (SPFarmID),
    ServerName varchar(256) NOT NULL,
    Role       varchar(64)  NOT NULL,
    IsWFE      boolean NOT NULL DEFAULT false,
    Active     boolean NOT NULL DEFAULT true
);

CREATE TABLE IF NOT EXISTS SPServerStats (
    SPServerID                       int NOT NULL REFERENCES SPServer (SPServerID),
    UTCCollectionDateTime            timestamp NOT NULL,
    ProcessorTimePercent             real,
    DiskTimePercent                  real,
    OSMemoryUsagePercent             real,
    OSAvailableMemoryInKilobytes     real,
    OSTotalPhysicalMemoryInKilobytes real
);

CREATE TABLE IF NOT EXISTS SPMetricData (
    SPServerID            int NOT NULL REFERENCES SPServer (SPServerID),
    MetricID              int NOT NULL REFERENCES SPMetric (MetricID),
    UTCCollectionDateTime timestamp NOT NULL,
    CookedValue           double precision NOT NULL
);

CREATE TABLE IF NOT EXISTS SPAlert (
    SPAlertID             serial PRIMARY KEY,
    SPFarmID              int NOT NULL REFERENCES SPFarm (SPFarmID),
    SPServerID            int REFERENCES SPServer (SPServerID),
    SPMonitoredPageID     int REFERENCES SPMonitoredPage (SPMonitoredPageID),
    AlertSource           varchar(16) NOT NULL,   -- Server, Page or ContentSummary
    MetricID              int NOT NULL,
    Severity              int NOT NULL,
    Summary               varchar(512) NOT NULL,
    Value                 double precision,
    UTCOccurrenceDateTime timestamp NOT NULL,
    Active                boolean NOT NULL DEFAULT true,
    UTCClearedDateTime    timestamp
);

CREATE TABLE IF NOT EXISTS SPMetricThreshold (
    SPMetricThresholdID serial PRIMARY KEY,
    MetricID            int NOT NULL,             -- 31013 = page load time
    SPMonitoredPageID   int REFERENCES SPMonitoredPage (SPMonitoredPageID),
    SPServerID          int REFERENCES SPServer (SPServerID),
    WarningThreshold    double precision NOT NULL,
    CriticalThreshold   double precision NOT NULL
);

-- The page load time (SPPageCapture.LoadTime), the metric of page alerts and thresholds; no WMI counter.
INSERT INTO SPMetric (MetricID, Name, Category, CounterName, InstanceName, WmiClass, WmiProperty, Unit, Description) VALUES
 (31013, 'Page Load Time', 'Monitored Page', 'Load Time', NULL, '', '', 'ms', 'Time a monitored page takes to load from each web front end.')
ON CONFLICT (MetricID) DO NOTHING;

CREATE TABLE IF NOT EXISTS SPPageCapture (
    SPPageCaptureID       serial PRIMARY KEY,
    SPMonitoredPageID     int NOT NULL REFERENCES SPMonitoredPage (SPMonitoredPageID),
    SPServerID            int NOT NULL REFERENCES SPServer (SPServerID),
    UTCCollectionDateTime timestamp NOT NULL,
    LoadTime              int NOT NULL,           -- ms
    PageLoadSucceeded     boolean NOT NULL,
    HttpResponseCode      int NOT NULL,
    HttpResponseText      varchar(256) NOT NULL
);

CREATE TABLE IF NOT EXISTS SPWebApplication (
    WebAppID   varchar(64) PRIMARY KEY,
    SPFarmID   int NOT NULL REFERENCES SPFarm (SPFarmID),
    WebAppName varchar(256) NOT NULL,
    RootURL    varchar(2048) NOT NULL,
    Created    timestamp
);

CREATE TABLE IF NOT EXISTS SPSQLInstance (
    SPSQLInstanceID serial PRIMARY KEY,
    SPFarmID        int NOT NULL REFERENCES SPFarm (SPFarmID),
    InstanceName    varchar(256) NOT NULL,
    AliasName       varchar(256),
    Version         varchar(64),
    Edition         varchar(128)
);

CREATE TABLE IF NOT EXISTS SPDatabase (
    SPDatabaseID    serial PRIMARY KEY,
    SPFarmID        int NOT NULL REFERENCES SPFarm (SPFarmID),
    SPSQLInstanceID int NOT NULL REFERENCES SPSQLInstance (SPSQLInstanceID),
    DatabaseName    varchar(256) NOT NULL,
    DatabaseType    varchar(32) NOT NULL,         -- Config, Content or Service
    WebAppID        varchar(64) REFERENCES SPWebApplication (WebAppID)
);

CREATE TABLE IF NOT EXISTS SPDatabaseFile (
    SPDatabaseID          int NOT NULL REFERENCES SPDatabase (SPDatabaseID),
    LogicalName           varchar(256) NOT NULL,
    PhysicalName          varchar(1024) NOT NULL,
    FileType              varchar(8) NOT NULL,    -- Data or Log
    SizeMB                double precision NOT NULL,
    UTCCollectionDateTime timestamp NOT NULL
);

CREATE TABLE IF NOT EXISTS SPSiteCollection (
    SiteCollectionID serial PRIMARY KEY,
    WebAppID         varchar(64) NOT NULL REFERENCES SPWebApplication (WebAppID),
    SPDatabaseID     int REFERENCES SPDatabase (SPDatabaseID),
    URL              varchar(2048) NOT NULL,
    Title            varchar(512) NOT NULL
);

CREATE TABLE IF NOT EXISTS SPWeb (
    SPWebID          serial PRIMARY KEY,
    SiteCollectionID int NOT NULL REFERENCES SPSiteCollection (SiteCollectionID),
    URL              varchar(2048) NOT NULL,
    Title            varchar(512) NOT NULL
);

CREATE TABLE IF NOT EXISTS SPWebStats (
    SPWebID               int NOT NULL REFERENCES SPWeb (SPWebID),
    UTCCollectionDateTime timestamp NOT NULL,
    StorageUsedMB         double precision NOT NULL,
    ListCount             int NOT NULL,
    DocumentCount         int NOT NULL
);

CREATE TABLE IF NOT EXISTS SPDocumentComposition (
    SiteCollectionID int NOT NULL REFERENCES SPSiteCollection (SiteCollectionID),
    FileExtension    varchar(32) NOT NULL,
    DocumentCount    int NOT NULL,
    TotalSizeMB      double precision NOT NULL
);

CREATE TABLE IF NOT EXISTS SPCustomReport (
    CustomReportID int PRIMARY KEY,
    Name           varchar(256) NOT NULL,
    Builtin        boolean NOT NULL
);

CREATE TABLE IF NOT EXISTS SPCustomReportMetric (
    CustomReportID int NOT NULL REFERENCES SPCustomReport (CustomReportID),
    MetricID       int NOT NULL REFERENCES SPMetric (MetricID),
    PRIMARY KEY (CustomReportID, MetricID)
);

-- The builtin reports: each charts a fixed set of the server metrics.
INSERT INTO SPCustomReport (CustomReportID, Name, Builtin) VALUES
 (1, 'Processor Summary', true),
 (2, 'Memory Summary', true),
 (3, 'Disk Summary', true),
 (4, 'Web Server Summary', true)
ON CONFLICT (CustomReportID) DO NOTHING;
INSERT INTO SPCustomReportMetric (CustomReportID, MetricID) VALUES
 (1, 1), (1, 2),
 (2, 3), (2, 4), (2, 5),
 (3, 6), (3, 7), (3, 8), (3, 9),
 (4, 11), (4, 12), (4, 13), (4, 14)
ON CONFLICT DO NOTHING;
