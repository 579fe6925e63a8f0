-- The repository's own bookkeeping; each part's tables follow in later files (name order).
CREATE TABLE IF NOT EXISTS repository_info (
    name  varchar(64) PRIMARY KEY,
    value varchar(256) NOT NULL
);
INSERT INTO repository_info (name, value) VALUES ('DatabaseVersion', '1.0') ON CONFLICT (name) DO NOTHING;
