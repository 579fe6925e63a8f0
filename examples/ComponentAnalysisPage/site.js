/* example page script */ function exampleInit() { return true; }
