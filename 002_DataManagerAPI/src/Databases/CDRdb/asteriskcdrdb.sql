-- Schema of asteriskcdrdbContext (MariaDB dialect), loaded by scripts/database.sh.
CREATE DATABASE IF NOT EXISTS asteriskcdrdb;
USE asteriskcdrdb;

-- The Asterisk call detail record table; it has no primary key.
CREATE TABLE IF NOT EXISTS cdr (
    calldate DATETIME NOT NULL,
    clid VARCHAR(80) NOT NULL DEFAULT '',
    src VARCHAR(80) NOT NULL DEFAULT '',
    dst VARCHAR(80) NOT NULL DEFAULT '',
    dcontext VARCHAR(80) NOT NULL DEFAULT '',
    channel VARCHAR(80) NOT NULL DEFAULT '',
    dstchannel VARCHAR(80) NOT NULL DEFAULT '',
    lastapp VARCHAR(80) NOT NULL DEFAULT '',
    lastdata VARCHAR(80) NOT NULL DEFAULT '',
    duration INT(11) NOT NULL DEFAULT 0,
    billsec INT(11) NOT NULL DEFAULT 0,
    disposition VARCHAR(45) NOT NULL DEFAULT '',
    amaflags INT(11) NOT NULL DEFAULT 0,
    accountcode VARCHAR(20) NOT NULL DEFAULT '',
    uniqueid VARCHAR(32) NOT NULL DEFAULT '',
    userfield VARCHAR(255) NOT NULL DEFAULT '',
    did VARCHAR(50) NOT NULL DEFAULT '',
    recordingfile VARCHAR(255) NOT NULL DEFAULT '',
    cnum VARCHAR(80) NOT NULL DEFAULT '',
    cnam VARCHAR(80) NOT NULL DEFAULT '',
    outbound_cnum VARCHAR(80) NOT NULL DEFAULT '',
    outbound_cnam VARCHAR(80) NOT NULL DEFAULT '',
    dst_cnam VARCHAR(80) NOT NULL DEFAULT '',
    linkedid VARCHAR(32) NOT NULL DEFAULT '',
    peeraccount VARCHAR(80) NOT NULL DEFAULT '',
    sequence INT(11) NOT NULL DEFAULT 0,
    INDEX calldate (calldate),
    INDEX dst (dst),
    INDEX accountcode (accountcode),
    INDEX uniqueid (uniqueid)
);
