-- Local database schema: one table per record class of rrm_LocalDatabase, plus the about table of rrm_appDetailsDB.
-- Ids are given by the app (server ids, or negative ids for rows added offline), so no AUTOINCREMENT.
CREATE TABLE rrm_user (
	userid TEXT PRIMARY KEY,
	name TEXT,
	email TEXT,
	postcode TEXT,
	contactemail TEXT,
	contactphone TEXT,
	activationcode TEXT,
	synced INTEGER
);
CREATE TABLE rrm_project (
	projectid INTEGER PRIMARY KEY,
	userid TEXT,
	name TEXT,
	style TEXT,
	type TEXT,
	colour TEXT,
	finish TEXT,
	image TEXT,
	startdate INTEGER,
	enddate INTEGER,
	projectdatabase TEXT,
	synced INTEGER
);
CREATE TABLE rrm_alert (
	userid TEXT,
	projectid INTEGER,
	appointmentid INTEGER,
	alertid INTEGER PRIMARY KEY,
	deviceid INTEGER,
	duration INTEGER,
	unit INTEGER,
	date TEXT,
	message TEXT,
	seconds INTEGER,
	synced INTEGER
);
CREATE TABLE rrm_appointment (
	userid TEXT,
	projectid INTEGER,
	appointmentid INTEGER PRIMARY KEY,
	date INTEGER,
	start INTEGER,
	"end" INTEGER,
	type TEXT,
	comment TEXT,
	alarmtime1 INTEGER,
	alarmtime2 INTEGER,
	synced INTEGER
);
CREATE TABLE rrm_event (
	userid TEXT,
	projectid INTEGER,
	eventid INTEGER PRIMARY KEY,
	description TEXT,
	date INTEGER,
	image TEXT,
	synced INTEGER
);
CREATE TABLE rrm_projectdata (
	projectdataid INTEGER PRIMARY KEY,
	userid TEXT,
	projectid INTEGER,
	roomid INTEGER,
	length REAL,
	width REAL,
	height REAL,
	comment TEXT,
	image TEXT,
	startdate INTEGER,
	enddate INTEGER,
	synced INTEGER
);
CREATE TABLE rrm_projectdataextra (
	projectdataextraid INTEGER PRIMARY KEY,
	userid TEXT,
	projectid INTEGER,
	projectdataid INTEGER,
	plan INTEGER,
	details TEXT,
	cost REAL,
	actual REAL,
	type INTEGER,
	quantity INTEGER,
	synced INTEGER
);
CREATE TABLE rrm_projectplanning (
	projectplanningid INTEGER PRIMARY KEY,
	userid TEXT,
	projectid INTEGER,
	plan INTEGER,
	projectdataid INTEGER,
	elementproductid INTEGER,
	supplierid INTEGER,
	product TEXT,
	supplier TEXT,
	unit TEXT,
	image TEXT,
	quantity INTEGER,
	sku TEXT,
	price REAL,
	bespoketree TEXT,
	actual REAL,
	synced INTEGER
);
CREATE TABLE rrm_projectsellcosts (
	projectsellcostid INTEGER PRIMARY KEY,
	userid TEXT,
	projectid INTEGER,
	saleprice REAL,
	exchangedate TEXT,
	settlementdate TEXT,
	legalfee REAL,
	commision INTEGER,
	other REAL,
	synced INTEGER
);
CREATE TABLE rrm_projectholdingcosts (
	projectholdingcostid INTEGER PRIMARY KEY,
	userid TEXT,
	projectid INTEGER,
	purchasecost REAL,
	stampduty REAL,
	deposit REAL,
	buycosts REAL,
	bankinterest REAL,
	bankfees REAL,
	insurance REAL,
	rates REAL,
	electricity REAL,
	gas REAL,
	water REAL,
	other REAL,
	synced INTEGER
);
CREATE TABLE rrm_supplierextra (
	supplierextraid INTEGER PRIMARY KEY,
	userid TEXT,
	projectid INTEGER,
	plan INTEGER,
	supplierid INTEGER,
	projectdataid INTEGER,
	product TEXT,
	price REAL,
	actual REAL,
	quantity INTEGER,
	synced INTEGER
);
CREATE TABLE about (
	id INTEGER PRIMARY KEY,
	name TEXT,
	content TEXT,
	type INTEGER,
	lastupdate TEXT,
	subheading TEXT,
	logo TEXT
);
