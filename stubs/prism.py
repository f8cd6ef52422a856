#!/usr/bin/env python3
"""Stand-in for the PRISM model checker, which can't be had here.

Takes the two calls the project makes:
  <model.pm> <props.pctl> -exportresults <file>
  -importtrans <.tra> -mdp -fixdl -importstates <.sta> -importinit <text> <props.pctl>
      -maxiters <n> -exportresults <file>
and answers each query of the .pctl, Pmax=? [ F ( <name><op><int> ) ] or Pmin=? ..., from the
initial state by value iteration over the MDP. Writes, per query, "<query>:", "Result", the value
and an empty line. A model or query it cannot read: a message on standard error and exit code 1.
"""
import operator
import re
import sys

OPS = {">=": operator.ge, "<=": operator.le, ">": operator.gt, "<": operator.lt, "=": operator.eq}
QUERY = re.compile(r"^P(max|min)=\?\s*\[\s*F\s*\(\s*([A-Za-z]\w*)\s*(>=|<=|>|<|=)\s*(-?\d+)\s*\)\s*\]$")


class Unreadable(Exception):
    pass


def read_pm(path):
    """The MDP of a .pm file as ToPrismModel writes it: names, initial state, choices per state."""
    text = open(path).read()
    if not re.match(r"\s*mdp\b", text):
        raise Unreadable(f"{path}: not an mdp model")
    names, init = [], []
    for name, value in re.findall(r"^\s*([A-Za-z]\w*)\s*:\s*\[\s*-?\d+\s*\.\.\s*-?\d+\s*\]\s*init\s+(-?\d+)\s*;", text, re.M):
        names.append(name)
        init.append(int(value))
    commands = {}
    for guard, updates in re.findall(r"^\s*\[\w*\]\s*(.*?)->(.*?);\s*$", text, re.M):
        source = tuple(assignment(guard, r"\(\s*(\w+)\s*=\s*(-?\d+)\s*\)", names, path))
        choice = []
        for part in updates.split("+"):
            prob, _, target = part.partition(":")
            choice.append((float(prob), tuple(assignment(target, r"\(\s*(\w+)'\s*=\s*(-?\d+)\s*\)", names, path))))
        commands.setdefault(source, []).append(choice)
    if not names:
        raise Unreadable(f"{path}: no variables")
    return names, tuple(init), commands


def assignment(text, pattern, names, path):
    values = dict((n, int(v)) for n, v in re.findall(pattern, text))
    if sorted(values) != sorted(names):
        raise Unreadable(f"{path}: cannot read '{text.strip()}'")
    return [values[n] for n in names]


def read_explicit(tra, sta, init_text):
    """The MDP of explicit .tra and .sta files, its initial state named by init_text."""
    lines = [l.strip() for l in open(sta) if l.strip()]
    names = lines[0].strip("()").split(",")
    states = {}
    for line in lines[1:]:
        index, _, values = line.partition(":")
        states[int(index)] = tuple(int(v) for v in values.strip("()").split(","))
    choices = {}
    rows = [l.split() for l in open(tra) if l.strip()][1:]
    for source, choice, target, prob in rows:
        choices.setdefault(states[int(source)], {}).setdefault(int(choice), []).append((float(prob), states[int(target)]))
    commands = {s: [c[k] for k in sorted(c)] for s, c in choices.items()}
    values = dict(p.split("=") for p in init_text.strip().split(","))
    return names, tuple(int(values[n]) for n in names), commands


def reach(names, init, commands, name, op, value, maximise, maxiters):
    """Max or min probability of eventually reaching a state where name op value holds."""
    states, todo = {init}, [init]
    while todo:
        for choice in commands.get(todo.pop(), []):
            for _, target in choice:
                if target not in states:
                    states.add(target)
                    todo.append(target)
    i = names.index(name)
    goal = {s for s in states if OPS[op](s[i], value)}
    x = {s: 1.0 if s in goal else 0.0 for s in states}
    best = max if maximise else min
    for _ in range(maxiters):
        moved = 0.0
        for s in states:
            if s in goal or s not in commands:
                continue
            v = best(sum(p * x[t] for p, t in choice) for choice in commands[s])
            moved = max(moved, abs(v - x[s]))
            x[s] = v
        if moved < 1e-12:
            break
    return x[init]


def main(argv):
    options, files, i = {}, [], 0
    while i < len(argv):
        if argv[i] in ("-importtrans", "-importstates", "-importinit", "-maxiters", "-exportresults"):
            options[argv[i]] = argv[i + 1]
            i += 2
        elif argv[i].startswith("-"):
            i += 1
        else:
            files.append(argv[i])
            i += 1
    try:
        if "-importtrans" in options:
            model = read_explicit(options["-importtrans"], options["-importstates"], options["-importinit"])
            props = files[0]
        else:
            model = read_pm(files[0])
            props = files[1]
        out = []
        for line in open(props):
            line = line.strip()
            if not line or line.startswith("//"):
                continue
            query = QUERY.match(line)
            if not query or query.group(2) not in model[0]:
                raise Unreadable(f"{props}: cannot read the query '{line}'")
            kind, name, op, value = query.groups()
            result = reach(*model, name, op, int(value), kind == "max", int(options.get("-maxiters", 10000)))
            out.append(f"{line}:\nResult\n{result!r}\n\n")
    except (Unreadable, OSError, IndexError, KeyError, ValueError) as e:
        print(f"Error: {e}", file=sys.stderr)
        return 1
    with open(options["-exportresults"], "w") as f:
        f.write("".join(out))
    return 0


if __name__ == "__main__":
    sys.exit(main(sys.argv[1:]))
