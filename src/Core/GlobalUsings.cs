global using RvRoomLink;
