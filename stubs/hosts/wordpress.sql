-- The WordPress stand-in's store (stubs/hosts/WordPressHost.cs): the knowledge base's categories (ht-kb-category) and
-- articles (ht-kb); an article with a Password is password-protected, Status is publish or private.
CREATE DATABASE IF NOT EXISTS wordpress;
USE wordpress;

CREATE TABLE IF NOT EXISTS KbCategories (
    Id INT NOT NULL,
    Name VARCHAR(255) NOT NULL,
    PRIMARY KEY (Id)
);

CREATE TABLE IF NOT EXISTS KbArticles (
    Id INT NOT NULL,
    Title VARCHAR(255) NOT NULL,
    Content LONGTEXT NULL,
    Link VARCHAR(512) NOT NULL,
    Status VARCHAR(16) NOT NULL,
    Password VARCHAR(64) NULL,
    CategoryIds VARCHAR(255) NULL,
    PRIMARY KEY (Id)
);
