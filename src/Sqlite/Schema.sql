-- The tables of one shop's local catalogue. Run this once on a new database file.
create table MgtWebsite(
    WebsiteId integer primary key,
    Name text
);

create table MgtStore(
    StoreId integer unique,
    WebsiteId integer,
    Code text,
    GroupId integer,
    Name text,
    SortOrder integer,
    IsActive boolean
);

create table MgtCategory(
    CategoryId integer primary key,
    ParentId integer,
    IsActive boolean,
    Name text,
    Postion integer,
    Level integer
);

create table MgtProduct(
    SeqId integer primary key autoincrement,
    ProductId integer,
    Sku text,
    Name text,
    Image text,
    ProductType integer,
    LocalStatus integer,
    ErrorMessage text,
    Description text,
    ShortDescription text,
    Weight real,
    Status integer,
    UriKey text,
    Visibility integer,
    Price real,
    SpecialPrice real,
    SpecialFromDate datetime,
    SpecialToDate datetime,
    TaxClassId integer,
    MetaTitle text,
    MetaKeyword text,
    MetaDescription text,
    Quantity integer,
    Stock integer,
    WebsiteIds text,
    CategoryIds text,
    Relateds text,
    UpSells text,
    CrossSells text
);

create table MgtProductTierPrice(
    ProductSeqId integer,
    Quantity integer,
    Price real,
    CustomerGroup integer
);

create table MgtProductGroupPrice(
    ProductSeqId integer,
    Price real,
    CustomerGroup integer
);

create table MgtProductAttributeMedia(
    ProductSeqId integer,
    File text,
    Uri text,
    Title text,
    IsExclude boolean,
    IsRemove boolean,
    Types text
);

create table MgtProductOption(
    SeqId integer primary key autoincrement,
    ProductSeqId integer,
    OptionId integer,
    Title text,
    Type integer,
    IsRequire boolean
);

create table MgtProductOptionField(
    OptionSeqId integer,
    Title text,
    Price real,
    PriceType integer,
    Sku text,
    MaxCharacters integer,
    SortOrder integer,
    FileExtension text,
    ImageSizeX integer,
    ImageSizeY integer,
    ValueId integer
);

create table MgtProductSource(
    ProductSeqId integer,
    Title text,
    Uri text,
    Remark text
);
