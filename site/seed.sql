-- The site's database (web/@#$@date.config, a SQLite file through stubs/DataStandIn.cs), made by start.sh when it is missing.
create table xm_admin (id integer primary key autoincrement, username varchar(50), password varchar(50));
create table xm_zoneclass (id integer primary key autoincrement, fname varchar(50), rootid int, xm_cmaid int);
-- admin / admin (the password is stored as its MD5 Bit16)
insert into xm_admin (username, password) values ('admin', '7a57a5a743894a0e');
-- provinces: rootid 0; cities: rootid the province's id, xm_cmaid the weather station's id
insert into xm_zoneclass (id, fname, rootid, xm_cmaid) values (1, '河北', 0, 0);
insert into xm_zoneclass (id, fname, rootid, xm_cmaid) values (2, '广东', 0, 0);
insert into xm_zoneclass (id, fname, rootid, xm_cmaid) values (3, '石家庄', 1, 53698);
insert into xm_zoneclass (id, fname, rootid, xm_cmaid) values (4, '保定', 1, 54602);
insert into xm_zoneclass (id, fname, rootid, xm_cmaid) values (5, '广州', 2, 59287);
insert into xm_zoneclass (id, fname, rootid, xm_cmaid) values (6, '深圳', 2, 59493);
