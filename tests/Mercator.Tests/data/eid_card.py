# A Belgian-style eID card on the virtual smart card (vsmartcard's vicc, Debian's
# python3-virtualsmartcard): MF 3F00 / DF01 with the identity (4031), address (4033) and photo
# (4035) files given as paths. It connects to the vpcd reader of pcscd, on the port given.
# usage: python3 eid_card.py PORT IDENTITY ADDRESS PHOTO
import sys
# Debian installs the package outside the path, and its pycryptodome as Cryptodome
sys.path.append("/usr/lib/python3/site-packages/virtualsmartcard")
import Cryptodome, Cryptodome.Cipher, Cryptodome.Hash
sys.modules.update({"Crypto": Cryptodome, "Crypto.Cipher": Cryptodome.Cipher, "Crypto.Hash": Cryptodome.Hash})
from virtualsmartcard.VirtualSmartcard import VirtualICC
from virtualsmartcard.SmartcardFilesystem import DF, TransparentStructureEF

port, files = int(sys.argv[1]), sys.argv[2:5]
icc = VirtualICC(None, "iso7816", "localhost", port)
# The code selects by path from the MF with the MF's own 3F00 in front, which vicc takes as a
# child of the MF (ISO 7816-4 leaves it out): the folders are laid out as that path reads.
mf = icc.os.mf
root = DF(parent=mf, fid=0x3F00)
mf.content.append(root)  # append() refuses the MF id
df = DF(parent=root, fid=0xDF01)
root.append(df)
for fid, path in zip((0x4031, 0x4033, 0x4035), files):
    with open(path, "rb") as f:
        df.append(TransparentStructureEF(parent=df, fid=fid, data=f.read()))
# A READ BINARY past the end answers as the eID card does: 6B00 at the end, 6Cxx (the exact
# length) when fewer bytes remain than asked, where vicc would answer 6282 with the rest.
base_result = icc.os.formatResult
def formatResult(seekable, le, data, sw, sm):
    if seekable and le and le > len(data):
        return base_result(seekable, 0, b"", 0x6C00 + len(data) if data else 0x6B00, sm)
    return base_result(seekable, le, data, sw, sm)
icc.os.formatResult = formatResult
print("card ready", flush=True)
icc.run()
