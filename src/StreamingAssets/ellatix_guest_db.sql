-- Product catalogue: schema of the data_* record classes of rrm_guestlocal and a small sample catalogue.
-- Element products link an element (space, element, action, product, option) to a supplier product for
-- colour 0 (GREY) and 1 (any other) and finish 0 (GOOD, two suppliers), 1 (BETTER) and 2 (BEST).
CREATE TABLE data_actionitem (
	actionitemid INTEGER PRIMARY KEY,
	action TEXT
);
CREATE TABLE data_element (
	elementid INTEGER PRIMARY KEY,
	spaceid INTEGER,
	elementitemid INTEGER,
	actionitemid INTEGER,
	productitemid INTEGER,
	optionitemid INTEGER
);
CREATE TABLE data_elementitem (
	elementitemid INTEGER PRIMARY KEY,
	element TEXT
);
CREATE TABLE data_elementproduct (
	elementproductid INTEGER PRIMARY KEY,
	elementid INTEGER,
	productid INTEGER,
	colour INTEGER,
	finish INTEGER
);
CREATE TABLE data_optionitem (
	optionitemid INTEGER PRIMARY KEY,
	optionname TEXT
);
CREATE TABLE data_product (
	productid INTEGER PRIMARY KEY,
	unitid INTEGER,
	supplierid INTEGER,
	product TEXT,
	code TEXT,
	price REAL,
	tradeid TEXT,
	image TEXT
);
CREATE TABLE data_productitem (
	productitemid INTEGER PRIMARY KEY,
	product TEXT
);
CREATE TABLE data_space (
	spaceid INTEGER PRIMARY KEY,
	space TEXT,
	color TEXT
);
CREATE TABLE data_supplier (
	supplierid INTEGER PRIMARY KEY,
	supplier TEXT
);
CREATE TABLE data_trade (
	tradeid INTEGER PRIMARY KEY,
	trade TEXT
);
CREATE TABLE data_unit (
	unitid INTEGER PRIMARY KEY,
	unit TEXT
);
INSERT INTO data_space VALUES
	(1, 'Bathroom', '4A90D9'),
	(2, 'Kitchen', 'E8A33D'),
	(3, 'Living Room', '7BB661');
INSERT INTO data_elementitem VALUES
	(1, 'Floor'),
	(2, 'Walls'),
	(3, 'Vanity'),
	(4, 'Skirting');
INSERT INTO data_actionitem VALUES
	(1, 'Tile'),
	(2, 'Paint'),
	(3, 'Replace');
INSERT INTO data_productitem VALUES
	(1, 'Floor Tiles'),
	(2, 'Paint'),
	(3, 'Vanity Unit'),
	(4, 'Vinyl Planks'),
	(5, 'Splashback Tiles'),
	(6, 'Skirting Board');
INSERT INTO data_optionitem VALUES
	(1, 'Gloss'),
	(2, 'Matt');
INSERT INTO data_supplier VALUES
	(1, 'Local Supplier'),
	(2, 'Harbour Trade Supplies'),
	(3, 'Valley Hardware');
INSERT INTO data_unit VALUES
	(1, 'per square metre'),
	(2, 'per lineal metre'),
	(3, 'per litre'),
	(4, 'each');
INSERT INTO data_trade VALUES
	(1, 'Carpenter'),
	(2, 'Electrician'),
	(3, 'Floor Layer'),
	(4, 'Painter'),
	(5, 'Plumber'),
	(6, 'Tiler');
INSERT INTO data_product VALUES
	(1, 1, 2, 'Gloss Porcelain Floor Tile 600x600', 'HT-FTG-601', 42.00, '6', ''),
	(2, 1, 3, 'Gloss Ceramic Floor Tile 450x450', 'VH-FTG-450', 38.50, '6', ''),
	(3, 1, 3, 'Gloss Porcelain Floor Tile 600x600 Rectified', 'VH-FTG-602', 55.00, '6', ''),
	(4, 1, 2, 'Polished Porcelain Floor Tile 800x800', 'HT-FTG-800', 79.00, '6', ''),
	(5, 1, 2, 'Matt Porcelain Floor Tile 600x600', 'HT-FTM-601', 39.00, '6', ''),
	(6, 1, 3, 'Matt Ceramic Floor Tile 300x300', 'VH-FTM-300', 34.50, '6', ''),
	(7, 1, 3, 'Matt Non-Slip Floor Tile 600x600', 'VH-FTM-602', 51.00, '6', ''),
	(8, 1, 2, 'Matt Stone Look Floor Tile 600x1200', 'HT-FTM-1200', 74.00, '6', ''),
	(9, 3, 2, 'Low Sheen Interior Wall Paint', 'HT-PNT-LS', 14.50, '4', ''),
	(10, 3, 3, 'Low Sheen Acrylic Wall Paint', 'VH-PNT-LS', 12.90, '4', ''),
	(11, 3, 3, 'Washable Low Sheen Wall Paint', 'VH-PNT-WS', 18.00, '4', ''),
	(12, 3, 2, 'Scrubbable Low Sheen Wall Paint', 'HT-PNT-SC', 24.00, '4', ''),
	(13, 4, 2, 'Vanity Unit 750mm with Basin', 'HT-VAN-750', 389.00, '5', ''),
	(14, 4, 3, 'Wall Hung Vanity 600mm with Basin', 'VH-VAN-600', 349.00, '5', ''),
	(15, 4, 3, 'Vanity Unit 900mm Soft Close', 'VH-VAN-900', 549.00, '5', ''),
	(16, 4, 2, 'Timber Vanity 1200mm Stone Top', 'HT-VAN-1200', 1290.00, '5', ''),
	(17, 1, 2, 'Oak Look Vinyl Plank 5mm', 'HT-VNL-5', 32.00, '3', ''),
	(18, 1, 3, 'Oak Look Vinyl Plank 4mm', 'VH-VNL-4', 29.50, '3', ''),
	(19, 1, 3, 'Hybrid Vinyl Plank 6.5mm', 'VH-VNL-65', 45.00, '3', ''),
	(20, 1, 2, 'Hybrid Vinyl Plank 8mm with Underlay', 'HT-VNL-8', 68.00, '3', ''),
	(21, 1, 2, 'White Gloss Subway Tile 75x300', 'HT-SPL-300', 35.00, '6', ''),
	(22, 1, 3, 'White Gloss Subway Tile 75x150', 'VH-SPL-150', 31.00, '6', ''),
	(23, 1, 3, 'Handmade Look Wall Tile 65x200', 'VH-SPL-200', 52.00, '6', ''),
	(24, 1, 2, 'Glass Mosaic Wall Tile 300x300', 'HT-SPL-MOS', 84.00, '6', ''),
	(25, 2, 2, 'Pine Skirting 68mm Primed', 'HT-SKT-68', 6.80, '1', ''),
	(26, 2, 3, 'MDF Skirting 68mm Primed', 'VH-SKT-68', 5.90, '1', ''),
	(27, 2, 3, 'Pine Skirting 92mm Primed', 'VH-SKT-92', 9.50, '1', ''),
	(28, 2, 2, 'Hardwood Skirting 92mm', 'HT-SKT-92H', 16.00, '1', '');
INSERT INTO data_element VALUES
	(1, 1, 1, 1, 1, 1),
	(2, 1, 1, 1, 1, 2),
	(3, 1, 2, 2, 2, 0),
	(4, 1, 3, 3, 3, 0),
	(5, 2, 1, 3, 4, 0),
	(6, 2, 2, 2, 2, 0),
	(7, 2, 2, 1, 5, 0),
	(8, 2, 4, 3, 6, 0),
	(9, 3, 2, 2, 2, 0);
INSERT INTO data_elementproduct VALUES
	(1, 1, 1, 0, 0),
	(2, 1, 2, 0, 0),
	(3, 1, 3, 0, 1),
	(4, 1, 4, 0, 2),
	(5, 1, 1, 1, 0),
	(6, 1, 2, 1, 0),
	(7, 1, 3, 1, 1),
	(8, 1, 4, 1, 2),
	(9, 2, 5, 0, 0),
	(10, 2, 6, 0, 0),
	(11, 2, 7, 0, 1),
	(12, 2, 8, 0, 2),
	(13, 2, 5, 1, 0),
	(14, 2, 6, 1, 0),
	(15, 2, 7, 1, 1),
	(16, 2, 8, 1, 2),
	(17, 3, 9, 0, 0),
	(18, 3, 10, 0, 0),
	(19, 3, 11, 0, 1),
	(20, 3, 12, 0, 2),
	(21, 3, 9, 1, 0),
	(22, 3, 10, 1, 0),
	(23, 3, 11, 1, 1),
	(24, 3, 12, 1, 2),
	(25, 4, 13, 0, 0),
	(26, 4, 14, 0, 0),
	(27, 4, 15, 0, 1),
	(28, 4, 16, 0, 2),
	(29, 4, 13, 1, 0),
	(30, 4, 14, 1, 0),
	(31, 4, 15, 1, 1),
	(32, 4, 16, 1, 2),
	(33, 5, 17, 0, 0),
	(34, 5, 18, 0, 0),
	(35, 5, 19, 0, 1),
	(36, 5, 20, 0, 2),
	(37, 5, 17, 1, 0),
	(38, 5, 18, 1, 0),
	(39, 5, 19, 1, 1),
	(40, 5, 20, 1, 2),
	(41, 6, 9, 0, 0),
	(42, 6, 10, 0, 0),
	(43, 6, 11, 0, 1),
	(44, 6, 12, 0, 2),
	(45, 6, 9, 1, 0),
	(46, 6, 10, 1, 0),
	(47, 6, 11, 1, 1),
	(48, 6, 12, 1, 2),
	(49, 7, 21, 0, 0),
	(50, 7, 22, 0, 0),
	(51, 7, 23, 0, 1),
	(52, 7, 24, 0, 2),
	(53, 7, 21, 1, 0),
	(54, 7, 22, 1, 0),
	(55, 7, 23, 1, 1),
	(56, 7, 24, 1, 2),
	(57, 8, 25, 0, 0),
	(58, 8, 26, 0, 0),
	(59, 8, 27, 0, 1),
	(60, 8, 28, 0, 2),
	(61, 8, 25, 1, 0),
	(62, 8, 26, 1, 0),
	(63, 8, 27, 1, 1),
	(64, 8, 28, 1, 2),
	(65, 9, 9, 0, 0),
	(66, 9, 10, 0, 0),
	(67, 9, 11, 0, 1),
	(68, 9, 12, 0, 2),
	(69, 9, 9, 1, 0),
	(70, 9, 10, 1, 0),
	(71, 9, 11, 1, 1),
	(72, 9, 12, 1, 2);
