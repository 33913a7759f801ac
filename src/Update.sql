INSERT INTO versions (ver_type, ver_dt, ver_who, ver_major, ver_minor, ver_build, ver_revision) VALUES (1, NOW(), 'UpdaterV10', '19', '10', '2', '0');
