-- Monitored farms and the pages the service monitors in them (AddPage / GetPagesForFarm).
CREATE TABLE IF NOT EXISTS SPFarm (
    SPFarmID         serial PRIMARY KEY,
    SPID             varchar(64)  NOT NULL UNIQUE,
    FarmName         varchar(256) NOT NULL,
    FarmNameFriendly varchar(256) NOT NULL,
    Active           boolean      NOT NULL DEFAULT true
);

CREATE TABLE IF NOT EXISTS SPMonitoredPage (
    SPMonitoredPageID         serial PRIMARY KEY,
    SPFarmID                  int NOT NULL REFERENCES SPFarm (SPFarmID),
    PageURL                   varchar(2048) NOT NULL,
    PageTitle                 varchar(512)  NOT NULL,
    Active                    boolean NOT NULL,
    MonitorLoadTime           boolean NOT NULL,
    MonitorAvailability       boolean NOT NULL,
    MonitorComponents         boolean NOT NULL,
    UseAlternateCredentials   boolean NOT NULL,
    CollectionIntervalMinutes int NOT NULL,
    RetryCount                int NOT NULL,
    ServerIDs                 integer[],
    DateAdded                 timestamp NOT NULL DEFAULT now()
);

-- The performance counters the service reads (through WMI) from each SharePoint server; the
-- metric reference lists them.
CREATE TABLE IF NOT EXISTS SPMetric (
    MetricID     int PRIMARY KEY,
    Name         varchar(128) NOT NULL,
    Category     varchar(128) NOT NULL,
    CounterName  varchar(128) NOT NULL,
    InstanceName varchar(128),
    WmiClass     varchar(128) NOT NULL,
    WmiProperty  varchar(128) NOT NULL,
    Unit         varchar(32)  NOT NULL,
    Description  varchar(512) NOT NULL
);
INSERT INTO SPMetric (MetricID, Name, Category, CounterName, InstanceName, WmiClass, WmiProperty, Unit, Description) VALUES
 (1,  'CPU Utilization',           'Processor',            '% Processor Time',            '_Total',   'Win32_PerfFormattedData_PerfOS_Processor',         'PercentProcessorTime',       '%',       'Share of time all processors spend running non-idle threads.'),
 (2,  'Processor Queue Length',    'System',               'Processor Queue Length',      NULL,       'Win32_PerfFormattedData_PerfOS_System',            'ProcessorQueueLength',       'threads', 'Threads ready to run that wait for a processor.'),
 (3,  'Available Memory',          'Memory',               'Available MBytes',            NULL,       'Win32_PerfFormattedData_PerfOS_Memory',            'AvailableMBytes',            'MB',      'Physical memory free for processes to use.'),
 (4,  'Committed Memory In Use',   'Memory',               '% Committed Bytes In Use',    NULL,       'Win32_PerfFormattedData_PerfOS_Memory',            'PercentCommittedBytesInUse', '%',       'Committed virtual memory as a share of the commit limit.'),
 (5,  'Memory Pages/sec',          'Memory',               'Pages/sec',                   NULL,       'Win32_PerfFormattedData_PerfOS_Memory',            'PagesPersec',                'pages/s', 'Pages read from or written to disk to resolve hard page faults.'),
 (6,  'Disk Free Space',           'LogicalDisk',          '% Free Space',                '*',        'Win32_PerfFormattedData_PerfDisk_LogicalDisk',     'PercentFreeSpace',           '%',       'Free space of each logical disk.'),
 (7,  'Disk Queue Length',         'LogicalDisk',          'Avg. Disk Queue Length',      '*',        'Win32_PerfFormattedData_PerfDisk_LogicalDisk',     'AvgDiskQueueLength',         'requests','Read and write requests queued for each logical disk.'),
 (8,  'Disk Read Latency',         'LogicalDisk',          'Avg. Disk sec/Read',          '*',        'Win32_PerfFormattedData_PerfDisk_LogicalDisk',     'AvgDisksecPerRead',          's',       'Average time of a read from each logical disk.'),
 (9,  'Disk Write Latency',        'LogicalDisk',          'Avg. Disk sec/Write',         '*',        'Win32_PerfFormattedData_PerfDisk_LogicalDisk',     'AvgDisksecPerWrite',         's',       'Average time of a write to each logical disk.'),
 (10, 'Network Throughput',        'Network Interface',    'Bytes Total/sec',             '*',        'Win32_PerfFormattedData_Tcpip_NetworkInterface',   'BytesTotalPersec',           'bytes/s', 'Bytes sent and received on each network interface.'),
 (11, 'ASP.NET Requests Queued',   'ASP.NET',              'Requests Queued',             NULL,       'Win32_PerfFormattedData_ASPNET_ASPNET',            'RequestsQueued',             'requests','Requests waiting for the web front end to serve them.'),
 (12, 'ASP.NET Request Wait Time', 'ASP.NET',              'Request Wait Time',           NULL,       'Win32_PerfFormattedData_ASPNET_ASPNET',            'RequestWaitTime',            'ms',      'Time the latest request waited in the queue.'),
 (13, 'ASP.NET Requests/sec',      'ASP.NET Applications', 'Requests/Sec',                '__Total__','Win32_PerfFormattedData_ASPNET_ASPNETApplications','RequestsPerSec',             'req/s',   'Requests served per second by all web applications.'),
 (14, 'Web Current Connections',   'Web Service',          'Current Connections',         '_Total',   'Win32_PerfFormattedData_W3SVC_WebService',         'CurrentConnections',         'connections', 'Connections open to the IIS web service.'),
 (15, 'Worker Process Private Bytes','Process',            'Private Bytes',               'w3wp',     'Win32_PerfFormattedData_PerfProc_Process',         'PrivateBytes',               'bytes',   'Memory the IIS worker processes hold for themselves.'),
 (16, 'CLR Time in GC',            '.NET CLR Memory',      '% Time in GC',                'w3wp',     'Win32_PerfFormattedData_NETFramework_NETCLRMemory','PercentTimeinGC',            '%',       'Share of time the IIS worker processes spend in garbage collection.')
ON CONFLICT (MetricID) DO NOTHING;
