# Stand-in for the trimming tool's script (vp.vbs), run by stubs/cscript with the project file
# and the target. It fails unless the project file is there, matched case-blind as on Windows;
# else it writes the target from the recording beside the project (same name, .mpg).
project=${1//\\//}
target=${2//\\//}
found=$(find "$(dirname "$project")" -maxdepth 1 -iname "$(basename "$project")" -print -quit)
[ -n "$found" ] || { echo "vp: no project: $project" >&2; exit 1; }
cp "${found%.*}.mpg" "$target"
