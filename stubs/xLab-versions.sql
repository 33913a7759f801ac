-- Stand-in for the versions table of an xLab installation at 19.10.1, one build below
-- src/Version.ini. Run in the xlab database: mysql xlab < stubs/xLab-versions.sql
DROP TABLE IF EXISTS versions;
CREATE TABLE versions (
    ver_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ver_type INT NOT NULL,
    ver_dt DATETIME NOT NULL,
    ver_who VARCHAR(64) NOT NULL,
    ver_major VARCHAR(8) NOT NULL,
    ver_minor VARCHAR(8) NOT NULL,
    ver_build VARCHAR(8) NOT NULL,
    ver_revision VARCHAR(8) NOT NULL
);
INSERT INTO versions (ver_type, ver_dt, ver_who, ver_major, ver_minor, ver_build, ver_revision) VALUES (1, '2019-10-01 00:00:00', 'xLab setup', '19', '10', '1', '0');
