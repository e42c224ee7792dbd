INSERT INTO USERS VALUES (1, 'jsmith', 'John', 'Smith', 'pw1', 'jsmith@example.com', 'initiator', 1, '1 Main St', 'Acme');
INSERT INTO USERS VALUES (2, 'o''brien', 'Mary', 'O''Brien', 'pw2', 'mobrien@example.com', 'participant', 2, '2 High St', 'Acme');
INSERT INTO MEETING VALUES (1, 'Planning', '2026-12-15 09:00:00', '2026-12-15 10:00:00');
INSERT INTO MEETING VALUES (2, 'Review', '2026-12-16 14:30:00', '2026-12-16 15:00:00');
INSERT INTO ATTEND VALUES (1, 1);
INSERT INTO ATTEND VALUES (1, 2);
INSERT INTO ROOM VALUES (1, 'Room A');
INSERT INTO PHYSICAL_ROOM VALUES (1, 'First floor', 10);
INSERT INTO ROOM_BOOKED VALUES (1, 1);
