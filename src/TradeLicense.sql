-- Tables of the review assignment setup. Category 1 is the root of the licence type tree.
CREATE TABLE LicenseTypeCategory (
    LicenseTypeCategoryKey INTEGER PRIMARY KEY,
    ParentCategory INTEGER REFERENCES LicenseTypeCategory,
    CategoryName TEXT NOT NULL
);
INSERT INTO LicenseTypeCategory (LicenseTypeCategoryKey, ParentCategory, CategoryName) VALUES (1, NULL, 'Trade Licence Types');

CREATE TABLE LicenseType (
    LicenseTypeKey INTEGER PRIMARY KEY,
    LicenseTypeCategory INTEGER NOT NULL REFERENCES LicenseTypeCategory,
    LicenseType TEXT NOT NULL,
    Description TEXT NOT NULL DEFAULT ''
);

CREATE TABLE ReviewType (
    ReviewTypeKey INTEGER PRIMARY KEY,
    Code TEXT NOT NULL,
    Description TEXT NOT NULL DEFAULT ''
);

-- A review type may stand under several licence types.
CREATE TABLE LicenseTypeReviewType (
    LicenseTypeKey INTEGER NOT NULL REFERENCES LicenseType,
    ReviewTypeKey INTEGER NOT NULL REFERENCES ReviewType,
    PRIMARY KEY (LicenseTypeKey, ReviewTypeKey)
);

-- Dates as yyyy-mm-dd; NULL is unset.
CREATE TABLE TradeLicenseReviewAssignmentGroup (
    AssignmentGroupKey INTEGER PRIMARY KEY,
    AssignmentGroup TEXT NOT NULL UNIQUE,
    EffectiveDate TEXT,
    ExpireDate TEXT
);

CREATE TABLE TradeLicenseReviewAssignment (
    AssignmentKey INTEGER PRIMARY KEY AUTOINCREMENT,
    LicenseTypeKey INTEGER NOT NULL REFERENCES LicenseType,
    ReviewTypeKey INTEGER NOT NULL REFERENCES ReviewType,
    AssignmentGroupKey INTEGER NOT NULL REFERENCES TradeLicenseReviewAssignmentGroup,
    ReviewerID TEXT NOT NULL,
    AssignmentArea TEXT NOT NULL
);
