-- Tables of both libraries: HR (depts, employees) and Security (applications, roles, users and
-- their role memberships). Loading it again starts the database afresh.
DROP TABLE IF EXISTS users_roles, users, roles, applications, employees, depts;

CREATE TABLE depts (
    id   SERIAL PRIMARY KEY,
    code VARCHAR(50),
    name VARCHAR(255)
);

CREATE TABLE employees (
    id      SERIAL PRIMARY KEY,
    code    VARCHAR(50),
    name    VARCHAR(255),
    dept_id INTEGER REFERENCES depts (id)
);

CREATE TABLE applications (
    id          SERIAL PRIMARY KEY,
    name        VARCHAR(255) NOT NULL,
    description VARCHAR(255)
);

CREATE TABLE roles (
    id             SERIAL PRIMARY KEY,
    name           VARCHAR(255) NOT NULL,
    description    VARCHAR(255),
    application_id INTEGER NOT NULL REFERENCES applications (id)
);

CREATE TABLE users (
    id                                      SERIAL PRIMARY KEY,
    username                                VARCHAR(255) NOT NULL,
    email                                   VARCHAR(255),
    password                                VARCHAR(128),
    password_format                         INTEGER NOT NULL,
    password_salt                           VARCHAR(128),
    password_question                       VARCHAR(255),
    password_answer                         VARCHAR(128),
    is_anonymous                            BOOLEAN NOT NULL,
    is_approved                             BOOLEAN NOT NULL,
    is_locked_out                           BOOLEAN NOT NULL,
    create_date                             TIMESTAMP,
    last_activity_date                      TIMESTAMP,
    last_login_date                         TIMESTAMP,
    last_password_changed_date              TIMESTAMP,
    last_lockout_date                       TIMESTAMP,
    failed_password_attempt_count           INTEGER NOT NULL,
    failed_password_attempt_window_start    TIMESTAMP,
    failed_password_answer_attempt_count    INTEGER NOT NULL,
    failed_password_answer_attempt_window_start TIMESTAMP,
    comment                                 VARCHAR(255),
    application_id                          INTEGER NOT NULL REFERENCES applications (id)
);

-- A membership row goes with its user or its role.
CREATE TABLE users_roles (
    user_id INTEGER NOT NULL REFERENCES users (id) ON DELETE CASCADE,
    role_id INTEGER NOT NULL REFERENCES roles (id) ON DELETE CASCADE
);
