// Part of the Chunity stand-in (stubs/Chunity.cs): it reads one block of ChucK per line on standard
// input and adds it to this VM from the VM's own thread. ChucK 1.4.2 can crash when its shell or
// on-the-fly server compiles code on another thread while the VM runs.
FileIO in;
in.open("/dev/stdin", FileIO.READ);
FileIO block;
while (true) {
    in.readLine() => string code;
    // No more input: the game is gone, so the VM goes too.
    if (in.eof()) Machine.crash();
    block.open(me.arg(0), FileIO.WRITE);
    block <= code <= IO.newline();
    block.close();
    Machine.add(me.arg(0));
    // The block, and what it wakes, runs before the next line is read.
    1::samp => now;
}
