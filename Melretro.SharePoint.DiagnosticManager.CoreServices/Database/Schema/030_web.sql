-- The service's web interface (CoreWebService, for the SharePoint web parts): the users that may
-- see each farm, the instance (disk, interface, ...) of each metric sample, and the status words
-- the web parts show. Farms, servers, pages, alerts and metric data are the tables of 010 and 020.
CREATE TABLE IF NOT EXISTS SPPermission (
    SPFarmID  int          NOT NULL REFERENCES SPFarm (SPFarmID),
    LoginName varchar(256) NOT NULL,
    PRIMARY KEY (SPFarmID, LoginName)
);

-- The counter instance a sample was read from (SPMetric.InstanceName '*' stands for each instance).
ALTER TABLE SPMetricData ADD COLUMN IF NOT EXISTS InstanceName varchar(128);

-- Severity 2 = critical, 1 = warning (SPAlert).
CREATE OR REPLACE FUNCTION web_severity(severity int) RETURNS varchar AS $$
    SELECT CASE severity WHEN 2 THEN 'Critical' WHEN 1 THEN 'Warning' ELSE 'OK' END
$$ LANGUAGE sql IMMUTABLE;

CREATE OR REPLACE FUNCTION web_alert_status(critical bigint, warning bigint) RETURNS varchar AS $$
    SELECT CASE WHEN critical > 0 THEN 'Critical' WHEN warning > 0 THEN 'Warning' ELSE 'OK' END
$$ LANGUAGE sql IMMUTABLE;

-- The rollup a server metric's alerts count for, from the metric's performance object.
CREATE OR REPLACE FUNCTION web_metric_rollup(category varchar) RETURNS varchar AS $$
    SELECT CASE WHEN category ILIKE 'SQLServer%' OR category ILIKE 'MSSQL%' THEN 'SQL'
                WHEN category ILIKE 'Web Service%' OR category ILIKE 'ASP.NET%' THEN 'Web'
                WHEN category ILIKE '%SharePoint%' THEN 'SharePoint'
                ELSE 'Resource' END
$$ LANGUAGE sql IMMUTABLE;
