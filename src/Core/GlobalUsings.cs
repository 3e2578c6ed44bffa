global using bg;
