-- Sample data: the stand-in's Employee table, and a few rows of what the application's other screens maintain.
CREATE TABLE Employee (EmployeeID TEXT PRIMARY KEY, FirstName TEXT NOT NULL, LastName TEXT NOT NULL);
INSERT INTO Employee VALUES ('E100', 'Ada', 'Moreno'), ('E200', 'Ben', 'Okafor'), ('E300', 'Chloe', 'Lindqvist');

-- Categories under the root (1); Entertainment (5) is empty.
INSERT INTO LicenseTypeCategory VALUES (2, 1, 'Food'), (3, 1, 'Retail'), (4, 2, 'Mobile Food'), (5, 1, 'Entertainment');
-- Kiosk (4) has no review types.
INSERT INTO LicenseType VALUES (1, 2, 'RST', 'Restaurant'), (2, 4, 'FTR', 'Food Truck'), (3, 3, 'GRC', 'Grocery'), (4, 3, 'KSK', 'Kiosk');
INSERT INTO ReviewType VALUES (1, 'HLT', 'Health Inspection'), (2, 'FIR', 'Fire Safety'), (3, 'ZON', 'Zoning');
-- Health Inspection stands under Restaurant and Food Truck.
INSERT INTO LicenseTypeReviewType VALUES (1, 1), (1, 2), (2, 1), (3, 2), (3, 3);
-- In force: CITY, COUNTY_EAST; expired: OLD_DISTRICT; not yet in force: NEW_REGION.
INSERT INTO TradeLicenseReviewAssignmentGroup VALUES
    (1, 'CITY', '2020-01-01', NULL),
    (2, 'COUNTY_EAST', '2024-01-01', '2099-12-31'),
    (3, 'OLD_DISTRICT', '2015-01-01', '2021-12-31'),
    (4, 'NEW_REGION', '2099-01-01', NULL);
