#!/usr/bin/env python3
"""Writes the game's placeholder content into Content/, in the formats MonoGame reads.

MonoGame's content builder cannot build textures, sounds, models or effects on these machines, so
this writes them directly: blank white textures, silent sounds and songs, coloured boxes for the
pieces with a small instancing effect, grey quads for the scenery, the video stand-in's length,
and the 30 puzzles. Rerun with `python3 tools/make_content.py` (needs sox for the silent .ogg).
"""
import os, random, struct, subprocess, zlib

ROOT = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "Content")
FRAMEWORK = "Microsoft.Xna.Framework.Content."


def path(name):
    p = os.path.join(ROOT, name)
    os.makedirs(os.path.dirname(p), exist_ok=True)
    return p


def uleb(n):
    out = b""
    while True:
        b = n & 0x7F
        n >>= 7
        if n:
            out += bytes([b | 0x80])
        else:
            return out + bytes([b])


def string(s):
    data = s.encode("utf-8")
    return uleb(len(data)) + data


def i32(*v): return struct.pack("<%di" % len(v), *v)
def u32(*v): return struct.pack("<%dI" % len(v), *v)
def f32(*v): return struct.pack("<%df" % len(v), *v)


def xnb(name, readers, primary, shared=()):
    """readers: type reader names; primary/shared: (1-based reader index, data)."""
    body = uleb(len(readers)) + b"".join(string(r) + i32(0) for r in readers)
    body += uleb(len(shared))
    body += uleb(primary[0]) + primary[1]
    for index, data in shared:
        body += uleb(index) + data
    with open(path(name + ".xnb"), "wb") as f:
        f.write(b"XNBd" + bytes([5, 0]) + i32(len(body) + 10) + body)


def png(name, width, height):
    raw = b"".join(b"\0" + b"\xff" * (width * 4) for _ in range(height))
    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data))
    with open(path(name + ".png"), "wb") as f:
        f.write(b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", width, height, 8, 6, 0, 0, 0))
                + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))


# ---- textures, font, sounds, songs, video -------------------------------------------------------

def textures():
    png("Textures/twoDelements", 512, 512)
    for name in ("SFXring", "glow", "Selector", "hilightglow"):
        png("Textures/" + name, 64, 64)


def font():
    texture = i32(0, 1, 1, 1) + i32(4) + b"\xff" * 4          # Color, 1x1, one level
    rect = i32(0, 0, 1, 1)
    xnb("DebugFont",
        [FRAMEWORK + "SpriteFontReader", FRAMEWORK + "Texture2DReader",
         FRAMEWORK + "ListReader`1[[Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework]]",
         FRAMEWORK + "RectangleReader",
         FRAMEWORK + "ListReader`1[[System.Char, mscorlib]]", FRAMEWORK + "CharReader",
         FRAMEWORK + "ListReader`1[[Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework]]",
         FRAMEWORK + "Vector3Reader"],
        (1, uleb(2) + texture + uleb(3) + i32(1) + rect + uleb(3) + i32(1) + rect
         + uleb(5) + i32(1) + b" " + i32(1) + f32(0) + uleb(7) + i32(1) + f32(0, 1, 0) + b"\x00"))


def sounds():
    rate, samples = 22050, 2205
    fmt = struct.pack("<HHIIHH", 1, 1, rate, rate * 2, 2, 16) + b"\0\0"
    for name in ("click", "largeEx", "laser-ish_space-like_explosion-1", "rise-1", "smallEx", "spin",
                 "suck-organ", "unclick", "cyl-winner-1", "cyl-lose-cut-1"):
        xnb("Sound/" + name, [FRAMEWORK + "SoundEffectReader"],
            (1, i32(len(fmt)) + fmt + i32(samples * 2) + b"\0" * (samples * 2) + i32(0, samples, 100)))


SONG_SECONDS = 300


def songs():
    ogg = path("Music/silence.ogg")
    if not os.path.exists(ogg):
        # as long as a song, in mono at a low rate and the lowest quality to keep the file small
        subprocess.run(["sox", "-n", "-r", "8000", "-c", "1", "-C", "-1", ogg, "trim", "0", str(SONG_SECONDS)], check=True)
    for n in range(1, 5):
        xnb("Music/Song%d" % n, [FRAMEWORK + "SongReader", FRAMEWORK + "Int32Reader"],
            (1, string("silence.ogg") + uleb(2) + i32(SONG_SECONDS * 1000)))


def video():
    xnb("Video/cylevex_splash_logo", ["Microsoft.Xna.Framework.Media.VideoStandInReader, Cylinder"],
        (1, i32(3000)))


# ---- models -------------------------------------------------------------------------------------

def vertex_buffer(vertices):
    """vertices: (x, y, z, (r, g, b, a)); Position Vector3 + Color."""
    decl = i32(16, 2) + i32(0, 2, 0, 0) + i32(12, 4, 1, 0)
    data = b"".join(f32(x, y, z) + bytes(c) for x, y, z, c in vertices)
    return decl + u32(len(vertices)) + data


def index_buffer(indices):
    return b"\x01" + i32(len(indices) * 2) + struct.pack("<%dH" % len(indices), *indices)


def model(name, vertices, indices, effect_reader, effect_data, radius):
    identity = f32(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)
    data = u32(1) + uleb(0) + identity                   # one bone, no name
    data += b"\x00" + u32(0)                             # no parent, no children
    data += i32(1) + uleb(0) + b"\x01" + f32(0, 0, 0, radius) + uleb(0)   # mesh on bone 0
    data += i32(1) + i32(0, len(vertices), 0, len(indices) // 3) + uleb(0)
    data += uleb(1) + uleb(2) + uleb(3)                  # vertex, index buffer and effect
    data += b"\x01" + uleb(0)                            # root bone, no tag
    xnb(name, [FRAMEWORK + "ModelReader", FRAMEWORK + "VertexBufferReader",
               FRAMEWORK + "IndexBufferReader", FRAMEWORK + effect_reader,
               FRAMEWORK + "VertexDeclarationReader"],
        (1, data), [(2, vertex_buffer(vertices)), (3, index_buffer(indices)), (4, effect_data)])


def box(w, h, d, colour):
    """A box centred on its origin; each face shaded a little so the edges show."""
    faces = [((0, 0, 1), 1.0), ((0, 0, -1), 0.5), ((1, 0, 0), 0.75), ((-1, 0, 0), 0.75),
             ((0, 1, 0), 0.9), ((0, -1, 0), 0.6)]
    vertices, indices = [], []
    for (nx, ny, nz), shade in faces:
        # two axes across the face
        ax = (ny, nz, nx) if nx == 0 else (0, 1, 0)
        bx = (ny * ax[2] - nz * ax[1], nz * ax[0] - nx * ax[2], nx * ax[1] - ny * ax[0])
        c = tuple(int(v * shade) for v in colour) + (255,)
        base = len(vertices)
        for sa, sb in ((-1, -1), (1, -1), (1, 1), (-1, 1)):
            p = [nx + sa * ax[0] + sb * bx[0], ny + sa * ax[1] + sb * bx[1], nz + sa * ax[2] + sb * bx[2]]
            vertices.append((p[0] * w / 2, p[1] * h / 2, p[2] * d / 2, c))
        indices += [base, base + 1, base + 2, base, base + 2, base + 3]
    return vertices, indices


def quad(x0, z0, x1, z1, y, colour):
    c = colour
    return [(x0, y, z0, c), (x1, y, z0, c), (x1, y, z1, c), (x0, y, z1, c)], [0, 1, 2, 0, 2, 3]


def basic_effect(alpha):
    return string("") + f32(1, 1, 1) + f32(0, 0, 0) + f32(0, 0, 0) + f32(16) + f32(alpha) + b"\x01"


VERTEX_SHADER = """#version 110
uniform vec4 vs_uniforms_vec4[13];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
attribute vec4 vs_v2;
attribute vec4 vs_v3;
attribute vec4 vs_v4;
attribute vec4 vs_v5;
varying vec4 vFrontColor;
vec4 mulMatrix(vec4 v, int c)
{
	return vec4(dot(v, vs_uniforms_vec4[c]), dot(v, vs_uniforms_vec4[c + 1]),
		dot(v, vs_uniforms_vec4[c + 2]), dot(v, vs_uniforms_vec4[c + 3]));
}
void main()
{
	vec4 p = vec4(vs_v0.xyz, 1.0);
	vec4 w = vs_v2 * p.x + vs_v3 * p.y + vs_v4 * p.z + vs_v5 * p.w;
	gl_Position = mulMatrix(mulMatrix(mulMatrix(w, 0), 4), 8);
	vFrontColor = vec4(vs_v1.rgb * vs_uniforms_vec4[12].xyz, vs_v1.a);
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
"""

PIXEL_SHADER = """#version 110
varying vec4 vFrontColor;
void main()
{
	gl_FragColor = vFrontColor;
}
"""


def instancing_effect():
    """MGFX (OpenGL): technique HardwareInstancing with AmbientLight, World, View, Projection."""
    mgfx = i32(0x5846474D) + bytes([10, 0]) + i32(0x0C11)
    # one constant buffer: World c0-c3, View c4-c7, Projection c8-c11, AmbientLight c12
    mgfx += i32(1) + string("vs_uniforms_vec4") + struct.pack("<h", 208) + i32(4)
    for index, offset in ((0, 192), (1, 0), (2, 64), (3, 128)):
        mgfx += i32(index) + struct.pack("<H", offset)
    mgfx += i32(2)
    vs = VERTEX_SHADER.encode()
    mgfx += b"\x01" + i32(len(vs)) + vs + b"\x00" + b"\x01\x00"
    attributes = [("vs_v0", 0, 0), ("vs_v1", 1, 0), ("vs_v2", 7, 0), ("vs_v3", 7, 1), ("vs_v4", 7, 2),
                  ("vs_v5", 7, 3)]
    mgfx += bytes([len(attributes)]) + b"".join(
        string(n) + bytes([usage, index]) + struct.pack("<h", 0) for n, usage, index in attributes)
    ps = PIXEL_SHADER.encode()
    mgfx += b"\x00" + i32(len(ps)) + ps + b"\x00" + b"\x00" + b"\x00"
    identity = f32(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1)
    mgfx += i32(4)
    mgfx += bytes([1, 3]) + string("AmbientLight") + string("") + i32(0) + bytes([1, 3]) + i32(0, 0) + f32(1, 1, 1)
    for name in ("World", "View", "Projection"):
        mgfx += bytes([2, 3]) + string(name) + string("") + i32(0) + bytes([4, 4]) + i32(0, 0) + identity
    mgfx += i32(1) + string("HardwareInstancing") + i32(0) + i32(1)
    mgfx += string("Pass1") + i32(0) + i32(0, 1) + b"\x00\x00\x00"
    mgfx += i32(0x5846474D)
    return i32(len(mgfx)) + mgfx


def models():
    colours = [("Red", (230, 40, 40)), ("Purple", (150, 50, 210)), ("Blue", (40, 90, 240)),
               ("Green", (40, 200, 60)), ("Yellow", (240, 220, 40)), ("Orange", (250, 140, 20))]
    effect = instancing_effect()
    for name, colour in colours + [("Silver", (200, 200, 215))]:
        vertices, indices = box(1.95, 2.0, 0.25, colour)
        model("Models/Piece" + name, vertices, indices, "EffectReader", effect, 1.5)
    for name, colour in colours:
        vertices, indices = box(1.95, 2.0, 0.25, colour)
        model("Models/PieceSpecial" + name, vertices, indices, "EffectReader", effect, 1.5)
    grey = (40, 40, 44, 255)
    vertices, indices = quad(-600, -600, 600, 600, 0, grey)
    model("Models/Floor", vertices, indices, "BasicEffectReader", basic_effect(0.75), 850)
    for name in ("SkyBox", "Background"):
        vertices, indices = quad(-1, -1, 1, 1, -20, grey)
        model("Models/" + name, vertices, indices, "BasicEffectReader", basic_effect(1), 2)


# ---- puzzles ------------------------------------------------------------------------------------
# A puzzle is one to three stations of 4x2 pieces on the bottom rows, with an empty column between
# them. Solved, a station is a row of four of one colour over a row of four of another; it is
# scrambled by turning 2x2 blocks inside it, and undoing the scramble clears the whole station at
# once (eight pieces: nine would leave a silver). A scramble is kept only if
# no four-piece shape forms before the last turn of its undoing, so the solution plays out as
# written. The solutions are written for the test that plays them through GameBoard.

SHAPES = [[(1, 0), (2, 0), (3, 0)], [(0, 1), (0, 2), (0, 3)], [(1, 0), (0, 1), (1, 1)],
          [(1, 0), (2, 0), (1, 1)], [(-1, 1), (0, 1), (1, 1)], [(0, 1), (1, 1), (0, 2)],
          [(-1, 1), (0, 1), (0, 2)], [(1, 0), (-1, 1), (0, 1)], [(0, 1), (1, 1), (1, 2)],
          [(1, 0), (1, 1), (2, 1)], [(-1, 1), (0, 1), (-1, 2)], [(0, 1), (0, 2), (1, 2)],
          [(1, 0), (2, 0), (0, 1)], [(1, 0), (1, 1), (1, 2)], [(-2, 1), (-1, 1), (0, 1)],
          [(0, 1), (-1, 2), (0, 2)], [(0, 1), (1, 1), (2, 1)], [(1, 0), (0, 1), (0, 2)],
          [(1, 0), (2, 0), (2, 1)]]


def has_match(board):
    for i in range(16):
        for j in range(8):
            g = board[i][j]
            if g > 0 and any(all(board[(i + dx) % 16][(j + dy) % 8] == g for dx, dy in s) for s in SHAPES):
                return True
    return False


def turn_clockwise(board, x, y):           # as GameBoard.TurnPiecesClockwise
    a, b, c, d = (x, y), ((x + 1) % 16, y), ((x + 1) % 16, y + 1), (x, y + 1)
    t = board[a[0]][a[1]]
    board[a[0]][a[1]] = board[b[0]][b[1]]
    board[b[0]][b[1]] = board[c[0]][c[1]]
    board[c[0]][c[1]] = board[d[0]][d[1]]
    board[d[0]][d[1]] = t


def turn_counter_clockwise(board, x, y):   # as GameBoard.TurnPiecesCounterClockwise
    for _ in range(3):
        turn_clockwise(board, x, y)


def make_station(board, x, turns, rng):
    """Fills columns x..x+3 of the two bottom rows, scrambled; answers the turns that solve it."""
    while True:
        colours = rng.sample(range(1, 7), 2)
        solved = [[0] * 8 for _ in range(16)]
        for i in range(4):
            solved[(x + i) % 16][6] = colours[0]
            solved[(x + i) % 16][7] = colours[1]
        scrambled = [col[:] for col in solved]
        solution = []
        for _ in range(turns):
            bx, by = (x + rng.randrange(3)) % 16, 6
            if rng.random() < 0.5:
                turn_clockwise(scrambled, bx, by)
                solution.append((bx, by, "CounterClockwise"))
            else:
                turn_counter_clockwise(scrambled, bx, by)
                solution.append((bx, by, "Clockwise"))
        solution.reverse()
        test = [col[:] for col in scrambled]
        ok = not has_match(test)
        for k, (bx, by, way) in enumerate(solution):
            (turn_clockwise if way == "Clockwise" else turn_counter_clockwise)(test, bx, by)
            if k < len(solution) - 1 and has_match(test):
                ok = False
        if ok and test == solved:
            for i in range(4):
                board[(x + i) % 16][6:8] = scrambled[(x + i) % 16][6:8]
            return solution


def make_puzzle(number, rng):
    stations = 1 + (number - 1) // 10
    turns = 1 + ((number - 1) % 10) // 3
    board = [[0] * 8 for _ in range(16)]
    solution = []
    first = rng.randrange(16)
    for s in range(stations):
        solution += make_station(board, (first + s * 5) % 16, turns, rng)
    return board, len(solution), solution


def puzzles():
    rng = random.Random(2024)
    seen = set()
    lines = []
    for number in range(1, 31):
        while True:
            start, turns, solution = make_puzzle(number, rng)
            key = str(start)
            if key not in seen:
                seen.add(key)
                break
        with open(path("Puzzles/puzzle%d.txt" % number), "w") as f:
            for j in range(8):
                f.write("\t".join(str(start[i][j]) for i in range(16)) + "\n")
            f.write("%d\n" % turns)
        lines.append("%d %s" % (number, " ".join("%d,%d,%s" % s for s in solution)))
    solutions = os.path.join(ROOT, "..", "tests", "PuzzleSolutions.txt")
    os.makedirs(os.path.dirname(solutions), exist_ok=True)
    with open(solutions, "w") as f:
        f.write("\n".join(lines) + "\n")


if __name__ == "__main__":
    textures()
    font()
    sounds()
    songs()
    video()
    models()
    puzzles()
