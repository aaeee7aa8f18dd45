// The data layer (GARTATRO.DB) and the shared helpers (LS) are used by name from every namespace.
global using GARTATRO;
global using LS;
