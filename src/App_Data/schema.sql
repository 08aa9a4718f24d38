-- Tables of the in-house workshops page, with the employees and students it reads, and a small seed in two departments.
CREATE TABLE employee (
    employeeid smallint PRIMARY KEY,
    employeename varchar(100) NOT NULL,
    departmentid int NOT NULL,
    status char(1) NOT NULL DEFAULT '0'
);
CREATE TABLE student (
    studentid serial PRIMARY KEY,
    rollno varchar(20) NOT NULL,
    studentname varchar(100) NOT NULL,
    departmentid int NOT NULL
);
CREATE TABLE inhouseworkshop (
    serialno serial PRIMARY KEY,
    departmentid int NOT NULL,
    theme text NOT NULL,
    objective text NOT NULL,
    fromdate date NOT NULL,
    todate date NOT NULL,
    remarks text NOT NULL,
    noa int NOT NULL DEFAULT 0,
    filename varchar(260) NOT NULL DEFAULT ''
);
CREATE TABLE ihworkshopcomitte (
    serialno int REFERENCES inhouseworkshop ON DELETE CASCADE,
    comitteno smallint,
    comittename varchar(50) NOT NULL,
    PRIMARY KEY (serialno, comitteno)
);
CREATE TABLE ihworkshopcomittestaff (
    serialno int,
    comitteno smallint,
    staffid smallint REFERENCES employee,
    designation varchar(50) NOT NULL,
    PRIMARY KEY (serialno, comitteno, staffid),
    FOREIGN KEY (serialno, comitteno) REFERENCES ihworkshopcomitte ON DELETE CASCADE
);
CREATE TABLE ihworkshopcomittestudent (
    serialno int,
    comitteno smallint,
    studentid int REFERENCES student,
    PRIMARY KEY (serialno, comitteno, studentid),
    FOREIGN KEY (serialno, comitteno) REFERENCES ihworkshopcomitte ON DELETE CASCADE
);

INSERT INTO employee (employeeid, employeename, departmentid, status) VALUES
    (1, 'Anitha Rao', 1, '0'), (2, 'Bharath Kumar', 1, '0'), (3, 'Chitra Nair', 1, '0'), (4, 'Dinesh Pillai', 1, '1'),
    (5, 'Esther Joseph', 2, '0'), (6, 'Farhan Ali', 2, '0');
INSERT INTO student (rollno, studentname, departmentid) VALUES
    ('CS101', 'Arjun Menon', 1), ('CS102', 'Deepa Krishnan', 1), ('CS103', 'Karthik Reddy', 1), ('CS104', 'Meera Iyer', 1),
    ('EC201', 'Arun Prakash', 2), ('EC202', 'Lakshmi Das', 2);
